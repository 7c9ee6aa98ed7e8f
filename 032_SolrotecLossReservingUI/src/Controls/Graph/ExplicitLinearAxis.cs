using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls.DataVisualization.Charting;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.Controls.Graph
{
    /// <summary>
    /// A linear axis whose marks are given explicitly (development periods, accident or calendar
    /// dates) rather than spaced evenly: each value is a number or an IGraphAxisMark with its own
    /// label. Numbers are labelled with FormatString; LabelType is the control type the labels
    /// are shown with.
    /// </summary>
    public class ExplicitLinearAxis : LinearAxis
    {
        private IEnumerable _values;

        /// <summary>
        /// The marks of the axis; setting them sets the axis range to span them.
        /// </summary>
        public IEnumerable Values
        {
            get { return _values; }
            set
            {
                _values = value;
                var positions = Marks().Select(m => m.Value).ToList();
                if (positions.Count > 0)
                {
                    Minimum = positions.Min();
                    Maximum = positions.Max();
                }
            }
        }

        public string FormatString { get; set; }

        public Type LabelType { get; set; }

        /// <summary>
        /// The position and label of every mark.
        /// </summary>
        public IEnumerable<(double Value, string Label)> Marks()
        {
            if (_values == null)
            {
                yield break;
            }
            foreach (var value in _values)
            {
                if (value is IGraphAxisMark mark)
                {
                    yield return (mark.Value, mark.Label);
                }
                else if (value != null)
                {
                    double number = Convert.ToDouble(value, CultureInfo.CurrentCulture);
                    string label = string.IsNullOrEmpty(FormatString)
                        ? number.ToString(CultureInfo.CurrentCulture)
                        : number.ToString(FormatString, CultureInfo.CurrentCulture);
                    yield return (number, label);
                }
            }
        }
    }
}
