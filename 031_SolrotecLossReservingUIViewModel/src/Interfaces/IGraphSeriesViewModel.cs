/*
 * Describes one chart series for binding: its name, color index, value and domain ranges, chart
 * type and data points, raising PropertyChanged so views can refresh.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
    public interface IGraphSeriesViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        int ColorIndex { get; }
        string Name { get; }
        double RangeLow { get; }
        double RangeHigh { get; }
        bool ShowSeriesLabel { get; }
        ObservableCollection<INotifyPropertyChanged> DataPoints { get; }

        string ChartType { get; set; }
        double DomainLow { get; }
        double DomainHigh { get; }
        bool CanChangeType { get; }

        GraphSeriesRef Reference { get; }
    }
}
