/*
 * Holds the y-axis settings of a chart style: lower and upper bounds, a number format and an
 * inherited font style, each raised through SetProperty so that listeners hear of changes. Default
 * provides a starting instance, Clone makes an independent copy, and CopyFrom overwrites this
 * instance in place.
 */
using System;
using Solrotec.LossReserving.UI.Graphs.Classes;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Styles.Entities
{
    public class YAxisStyle : TextStyle
    {
        private double _min;
        private double _max;
        private string _format;

        public double Min
        {
            get { return _min; }
            set { SetProperty(ref _min, value); }
        }

        public double Max
        {
            get { return _max; }
            set { SetProperty(ref _max, value); }
        }

        public string Format
        {
            get { return _format; }
            set { SetProperty(ref _format, value); }
        }

        /// <summary>
        /// The default leaves both bounds as NaN and the format empty. It takes a clone of the
        /// default font, so editing this style's font leaves the shared default font unchanged.
        /// </summary>
        public static YAxisStyle Default = new YAxisStyle
        {
            Min = Double.NaN, Max = Double.NaN, Format = string.Empty,
            FontStyle = Entities.FontStyle.Default.Clone()
        };

        public YAxisStyle Clone()
        {
            // The font is cloned rather than shared, so edits to the copy's font leave this style
            // unchanged.
            return new YAxisStyle {Min = Min, Max = Max, Format = Format, FontStyle = FontStyle.Clone()};
        }

        public void CopyFrom(YAxisStyle style)
        {
            Min = style.Min;
            Max = style.Max;
            Format = style.Format;
            // The font is copied value by value, like the other members, so the two styles do
            // not share one font afterwards.
            FontStyle.CopyFrom(style.FontStyle);
        }
    }
}
