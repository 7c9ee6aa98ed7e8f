/*
 * Exposes one chart's selected style and the manager that owns all styles, with change
 * notification.
 */
using Prirebex.Model;
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.ViewModel.Options
{
    public interface IChartStyleProvider : System.ComponentModel.INotifyPropertyChanged
    {
        StyleConfigModel SelectedStyle { get; set; }
        IChartStyleManager StyleManager { get; }
    }
}
