/*
 * Keeps all chart styles and their assignments, and hands out a style provider for each table
 * reference and chart name.
 */
using Prirebex.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solrotec.LossReserving.UI.ViewModel.Options
{
    public interface IChartStyleManager
    {
        ObservableCollection<StyleConfigModel> AllStyles { get; }
        IEnumerable<StyleAssignment> GetAllAssignments();

        IChartStyleProvider GetStyle(CatalogItemReference tableRef, string chart);

        /// <summary>
        /// When chart is omitted it defaults to null.
        /// </summary>
        void ClearStyleAssignment(CatalogItemReference tableRef, string chart = null);
    }
}
