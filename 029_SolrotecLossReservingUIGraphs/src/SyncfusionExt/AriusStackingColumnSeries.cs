using System.Windows;
using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.SyncfusionExt
{
    /// <summary>
    /// Stacking column series carrying a ViewModel reference, the same way as the other IHasVM series.
    /// </summary>
    public class AriusStackingColumnSeries : StackingColumnSeries, IHasVM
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
            DependencyProperty.Register("ViewModel", typeof(object), typeof(AriusStackingColumnSeries),
                                        new PropertyMetadata(null));
        #endregion
    }
}
