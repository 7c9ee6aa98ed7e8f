/*
 * Fast line series that exposes its marker settings as bindable properties and carries a view
 * model object. The constructor gives the series its own adornment info, which uses the series
 * palette and starts with markers off. SymbolTemplate and ShowPointsAdornments then copy each new
 * value into that adornment info whenever they change.
 */
using System.Windows;
using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.SyncfusionExt
{
    public class AriusFastLineSeries : FastLineSeries, IHasVM
    {
        #region Public Properties

        public DataTemplate SymbolTemplate
        {
            get { return (DataTemplate)GetValue(SymbolTemplateProperty); }
            set { SetValue(SymbolTemplateProperty, value); }
        }

        public bool ShowPointsAdornments
        {
            get { return (bool)GetValue(ShowPointsAdornmentsProperty); }
            set { SetValue(ShowPointsAdornmentsProperty, value); }
        }

        public object ViewModel
        {
            get { return GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// AdornmentsInfo is created here so the property callbacks have an instance to write into;
        /// markers start hidden, matching the default of false for ShowPointsAdornments.
        /// </summary>
        public AriusFastLineSeries()
        {
            var info = new ChartAdornmentInfo();
            info.UseSeriesPalette = true;
            info.ShowMarker = true;
            AdornmentsInfo = info;
            AdornmentsInfo.ShowMarker = false;
        }

        #endregion

        #region Public Dependency Properties

        /// <summary>
        /// A new template is copied into AdornmentsInfo.SymbolTemplate; objects of other types are
        /// ignored.
        /// </summary>
        public static readonly DependencyProperty SymbolTemplateProperty =
            DependencyProperty.Register("SymbolTemplate", typeof(DataTemplate), typeof(AriusFastLineSeries),
                                        new PropertyMetadata(null, (o, args) =>
                                            {
                                                var s = o as AriusFastLineSeries;
                                                if (s == null) return;
                                                s.AdornmentsInfo.SymbolTemplate = (DataTemplate)args.NewValue;
                                            }));

        /// <summary>
        /// Turns AdornmentsInfo.ShowMarker on or off; the default false matches the state set in
        /// the constructor.
        /// </summary>
        public static readonly DependencyProperty ShowPointsAdornmentsProperty =
            DependencyProperty.Register("ShowPointsAdornments", typeof(bool), typeof(AriusFastLineSeries),
                                        new PropertyMetadata(false, (o, args) =>
                                            {
                                                var s = o as AriusFastLineSeries;
                                                if (s == null) return;
                                                s.AdornmentsInfo.ShowMarker = (bool)args.NewValue;
                                            }));

        /// <summary>
        /// Holds any object as the series' view model, with a null default.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(object), typeof(AriusFastLineSeries),
                                        new PropertyMetadata(null,
                                        (o, args) =>
                                            {
                                                var s = (AriusFastLineSeries) o;
                                                s.ViewModel = args.NewValue;
                                            }));

        #endregion

    }
}
