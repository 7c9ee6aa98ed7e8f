using System.Windows;
using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.SyncfusionExt
{
    /// <summary>
    /// Scatter series carrying a ViewModel reference, the same way as the other IHasVM series.
    /// </summary>
    public class AriusScatterSeries : ScatterSeries, IHasVM
    {
        #region Public Properties
        public object ViewModel
        {
            get { return GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        #endregion
        #region Public Dependency Properties
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(object), typeof(AriusScatterSeries),
                                        new PropertyMetadata(null));
        #endregion
    }
}
