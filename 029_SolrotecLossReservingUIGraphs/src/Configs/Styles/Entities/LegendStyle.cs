/*
 * Legend style with visibility and a Syncfusion ChartDock position on top of TextStyle's font,
 * where Clone builds an independent copy and CopyFrom updates this instance in place.
 */
using Solrotec.LossReserving.UI.Graphs.Classes;
using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Styles.Entities
{
    public class LegendStyle : TextStyle
    {
        private bool _visible;
        private ChartDock _legendPosition;

        public bool Visible
        {
            get { return _visible; }
            set { SetProperty(ref _visible, value); }
        }

        public ChartDock LegendPosition
        {
            get { return _legendPosition; }
            set { SetProperty(ref _legendPosition, value); }
        }

        public static LegendStyle Defalut = new LegendStyle
        {
            Visible = true, LegendPosition = ChartDock.Bottom,
            FontStyle = FontStyle.Default
        };

        public LegendStyle Clone()
        {
            return new LegendStyle
            {
                FontStyle = FontStyle.Clone(),
                LegendPosition = LegendPosition,
                Visible = Visible
            };
        }

        /// <summary>
        /// Copies the font values into the existing FontStyle object instead of replacing it, so
        /// the cascaded subscription set up by TextStyle stays on the same instance; this FontStyle
        /// must already be set and legendStyle must not be null.
        /// </summary>
        public void CopyFrom(LegendStyle legendStyle)
        {
            Visible = legendStyle.Visible;
            FontStyle.CopyFrom(legendStyle.FontStyle);
            LegendPosition = legendStyle.LegendPosition;
        }
    }
}
