/*
 * X-axis style holding whether the axis starts from zero, a Min/Max range, a RowFormat string and
 * the inherited font. Clone produces an independent copy with a cloned FontStyle, while CopyFrom
 * updates this instance in place, copying font values into the existing FontStyle so its cascaded
 * subscription is kept. StylesRepository watches RowFormat on the selected style to keep its
 * DateFormat current.
 */
using Solrotec.LossReserving.UI.Graphs.Classes;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Styles.Entities
{
    public class XAxisStyle : TextStyle
    {
        private bool _startsFromZero;
        private string _rowFormat;
        private double _minValue;
        private double _maxValue;

        public bool StartsFromZero
        {
            get { return _startsFromZero; }
            set { SetProperty(ref _startsFromZero, value); }
        }

        public double Min
        {
            get { return _minValue; }
            set { SetProperty(ref _minValue, value); }
        }

        public double Max
        {
            get { return _maxValue; }
            set { SetProperty(ref _maxValue, value); }
        }

        public string RowFormat
        {
            get { return _rowFormat; }
            set { SetProperty(ref _rowFormat, value); }
        }

        /// <summary>
        /// Takes a clone of FontStyle.Default so that editing this axis font leaves the shared font
        /// default alone; Min and Max stay at 0.
        /// </summary>
        public static XAxisStyle Default = new XAxisStyle { StartsFromZero = false, RowFormat = "Not Set", FontStyle = Entities.FontStyle.Default.Clone()};

        public XAxisStyle Clone()
        {
            return new XAxisStyle
            {
                FontStyle = FontStyle.Clone(),
                RowFormat = RowFormat,
                StartsFromZero = StartsFromZero,
                Min = Min, Max = Max
            };
        }

        /// <summary>
        /// Both this FontStyle and style must be non-null.
        /// </summary>
        public void CopyFrom(XAxisStyle style)
        {
            FontStyle.CopyFrom(style.FontStyle);
            RowFormat = style.RowFormat;
            StartsFromZero = style.StartsFromZero;
            Min = style.Min;
            Max = style.Max;
        }
    }
}
