/*
 * Extends the line series with the same adornment forwarding and ViewModel property as
 * AriusFastLineSeries, and adds StartLineFromZero. When that flag is set, segment creation
 * prepends a line from x -1, y 0 to the start of the first data segment.
 */
using System.Linq;
using System.Windows;
using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.SyncfusionExt
{
    public class AriusLineSeries : LineSeries, IHasVM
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

        public bool StartLineFromZero
        {
            get { return (bool)GetValue(StartLineFromZeroProperty); }
            set { SetValue(StartLineFromZeroProperty, value); }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// The info uses the series palette. ShowMarker ends false, so markers are hidden until
        /// ShowPointsAdornments is true.
        /// </summary>
        public AriusLineSeries()
        {
            var info = new ChartAdornmentInfo();
            info.UseSeriesPalette = true;
            info.ShowMarker = true;
            AdornmentsInfo = info;
            AdornmentsInfo.ShowMarker = false;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs after the base has built the data segments. For example, if the first segment
        /// starts at (0, 120), a segment from (-1, 0) to (0, 120) is inserted at position 0, with
        /// "Zero" as its item. Nothing is added when the flag is off or the first segment is not a
        /// line segment.
        /// </summary>
        public override void CreateSegments()
        {
            base.CreateSegments();
            if (!StartLineFromZero) return;
            var segment = Segments?.FirstOrDefault() as LineSegment;
            if (segment == null)
                return;
            var zeroSegment = new LineSegment(-1, 0, segment.X1Value, segment.Y1Value, this, "Zero");
            Segments.Insert(0, zeroSegment);
        }

        #endregion
	
        #region Public Dependency Properties

        /// <summary>
        /// Copies each new template to the current AdornmentsInfo.
        /// </summary>
        public static readonly DependencyProperty SymbolTemplateProperty =
            DependencyProperty.Register("SymbolTemplate", typeof(DataTemplate), typeof(AriusLineSeries),
                                        new PropertyMetadata(null, (o, args) =>
                                            {
                                                var s = o as AriusLineSeries;
                                                if (s == null) return;
                                                s.AdornmentsInfo.SymbolTemplate = (DataTemplate)args.NewValue;
                                            }));

        /// <summary>
        /// Forwards to AdornmentsInfo.ShowMarker; the default of false matches the constructor's
        /// final state.
        /// </summary>
        public static readonly DependencyProperty ShowPointsAdornmentsProperty =
            DependencyProperty.Register("ShowPointsAdornments", typeof(bool), typeof(AriusLineSeries),
                                        new PropertyMetadata(false, (o, args) =>
                                            {
                                                var s = o as AriusLineSeries;
                                                if (s == null) return;
                                                s.AdornmentsInfo.ShowMarker = (bool)args.NewValue;
                                            }));

        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(object), typeof(AriusLineSeries),
                                        new PropertyMetadata(null,
                                                             (o, args) => { ((AriusLineSeries)o).ViewModel = args.NewValue; }));

        /// <summary>
        /// Defaults to false; a change takes effect the next time CreateSegments runs.
        /// </summary>
        public static readonly DependencyProperty StartLineFromZeroProperty =
            DependencyProperty.Register("StartLineFromZero", typeof(bool), typeof(AriusLineSeries),
                                        new PropertyMetadata(false, (o, args) => { ((AriusLineSeries)o).StartLineFromZero = (bool)args.NewValue; }));
        #endregion
    }

}
