using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
    /// <summary>
    /// Lightweight, non-MVVM object for creating graphs that are used as cell viewers
    /// in spreadsheet views.
    /// </summary>
    public interface IGraphControlFactory
    {
        /// <summary>
        /// Rows is the default mode, so callers that leave out the mode get the row layout.
        /// </summary>
        UserControl Create(IInputModel dataModel, IDisplaySettingsProvider dispSettings, IChartConfiguration chartConfig,
            InputGraphMode mode = InputGraphMode.Rows);
        /// <summary>
        /// Method models take no mode, unlike the input and exhibit overloads.
        /// </summary>
        UserControl Create(IMethodModel dataModel, IDisplaySettingsProvider dispSettings, IChartConfiguration chartConfig);
        /// <summary>
        /// Exhibit graphs have no default mode, so every caller has to choose one.
        /// </summary>
        UserControl Create(IExhibitModel dataModel, IDisplaySettingsProvider dispSettings, IChartConfiguration chartConfig, ExhibitGraphMode mode);
    }
}
