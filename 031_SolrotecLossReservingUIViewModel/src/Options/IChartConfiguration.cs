/*
 * Holds a chart's settings for binding: the selected series, comparison tables, how many recent
 * rows to chart, the style choices, processing settings and palette.
 */
using Prirebex.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.ViewModel.Options
{
    public interface IChartConfiguration : System.ComponentModel.INotifyPropertyChanged
    {
        IReadOnlyList<GraphSeriesEntry> SelectedSeries { get; }

        IObservableTableSet ComparisonTables { get; }

        int? NumChartRecentRows { get; }

        /// <summary>
        /// SelectedSeries is read-only, so changes to the selection go through this method.
        /// </summary>
        void UpdateSelectedSeries(IEnumerable<GraphSeriesEntry> selection);

        StyleConfigModel SelectedStyle { get; set; }

        ObservableCollection<StyleConfigModel> Styles { get; }

        ProcessingConfigModel Processing { get; set; }

        string Palette { get; }

        void SelectMostRecentSeries(int? numRecentRows);
    }
}
