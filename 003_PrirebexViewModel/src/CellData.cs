/*
 * Holds one grid cell's value as a tagged union of number, string, date or boolean, together with
 * display flags, and turns it into text. Each SetValue overload records the value type, and the
 * typed getters throw InvalidOperationException when asked for a different type. Numeric and date
 * cells keep a format string that drives FormattedValue, GetDisplayType and ShowDecimals. A static
 * cache shared by all cells holds a copy of the current culture's number format with the currency
 * symbol cleared, and refreshes it when the culture reports a new format.
 */
using System;
using System.Globalization;
using Prirebex.Model;
using Prirebex.Model.Interface;

namespace Prirebex.ViewModel
{
    public struct CellData
    {
        /// <summary>
        /// The culture format that the cached suppressed copy was made from; it is compared by
        /// reference to decide whether the cache still applies.
        /// </summary>
        private static NumberFormatInfo baseFormatInfo;
        private static NumberFormatInfo suppressedFormatInfo;
        /// <summary>
        /// Subscription to the culture's format changes; it is replaced each time a new format has
        /// to be cached.
        /// </summary>
        private static IDisposable subscription;

        private double numValue;
        private string strValue;
        private bool boolValue;
        private CellValueType valType;
        private DateTime dateValue;
        private string format;
        private bool suppressSymbols;

        public bool IsReadOnly { get; set; }

        public CellHighlight Highlight { get; set; }

        public bool IsExcluded { get; set; }

        public bool IsHeader { get; set; }

        public int? BackgroundIndex { get; set; }

        public CellValueType ValueType => valType;

        /// <summary>
        /// Gets or sets the Tooltip/note for a cell.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets the position of the cell relative to a smoothing group
        /// </summary>
        public SmoothingRangePosition SmoothedPosition { get; set; }

        /// <summary>
        /// SmoothedPosition must be set before this call for smoothing to show. An adjusted value
        /// overrides it, so an adjusted cell inside a smoothing group gets Adjusted.
        /// </summary>
        public void SetValue(DoubleValue val, string format = "N", bool suppressSymbols = false)
        {
            this.suppressSymbols = suppressSymbols;
            this.format = format;
            this.valType = CellValueType.Numeric;
            numValue = (double)val;
            if (val.IsAdjusted)
            {
                Highlight = CellHighlight.Adjusted;
            }
            else if (SmoothedPosition != SmoothingRangePosition.None)
            {
                switch (SmoothedPosition)
                {
                    case SmoothingRangePosition.FirstCell:
                        Highlight = CellHighlight.SmoothedFirstCell;
                        break;

                    case SmoothingRangePosition.MiddleCell:
                        Highlight = CellHighlight.SmoothedMiddleCell;
                        break;

                    case SmoothingRangePosition.LastCell:
                        Highlight = CellHighlight.SmoothedLastCell;
                        break;

                    default:
                        Highlight = CellHighlight.None;
                        break;
                }
            }
            else
            {
                Highlight = CellHighlight.None;
            }
        }

        /// <summary>
        /// Leaves format untouched, so Format still reports any earlier numeric or date format.
        /// </summary>
        public void SetValue(string val)
        {
            valType = CellValueType.String;
            strValue = val;
        }

        public void SetValue(DateTime date, string format = "d")
        {
            this.format = format;
            valType = CellValueType.Date;
            dateValue = date;
        }

        public void SetValue(bool val)
        {
            valType = CellValueType.Boolean;
            boolValue = val;
        }

        public double GetNumericValue()
        {
            if (valType != CellValueType.Numeric)
            {
                throw new InvalidOperationException();
            }

            return numValue;
        }

        public string GetStringValue()
        {
            if (valType != CellValueType.String)
            {
                throw new InvalidOperationException();
            }

            return strValue;
        }

        public bool GetBooleanValue()
        {
            if (valType != CellValueType.Boolean)
            {
                throw new InvalidOperationException();
            }

            return boolValue;
        }

        public DateTime GetDateValue()
        {
            if (valType != CellValueType.Date)
            {
                throw new InvalidOperationException();
            }

            return dateValue;
        }

        /// <summary>
        /// A NaN number shows as empty text, as does a cleared cell; numbers use the suppressed
        /// format when suppressSymbols was set.
        /// </summary>
        public string FormattedValue
        {
            get
            {
                switch (valType)
                {
                    case CellValueType.Numeric:
                        if (!double.IsNaN(numValue))
                        {
                            return numValue.ToString(format, GetNumberFormatInfo(suppressSymbols));
                        }

                        return string.Empty;
                    case CellValueType.Boolean:
                        return boolValue.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    case CellValueType.Date:
                        return dateValue.ToString(format, System.Globalization.CultureInfo.CurrentCulture);
                    case CellValueType.String:
                        return strValue;
                    default:
                        return string.Empty;
                }
            }
        }

        public string Format => format;

        /// <summary>
        /// Letters are tested in the order N, P, C, so a format holding N wins; for example, "P2"
        /// gives Percent and "C0" gives Currency, while an empty or unmatched format falls back to
        /// Number.
        /// </summary>
        public DisplayType GetDisplayType()
        {
            if (string.IsNullOrWhiteSpace(format))
            {
                return DisplayType.Number;
            }

            if (format.Contains("N"))
            {
                return DisplayType.Number;
            }

            if (format.Contains("P"))
            {
                return DisplayType.Percent;
            }

            if (format.Contains("C"))
            {
                return DisplayType.Currency;
            }

            return DisplayType.Number;
        }

        /// <summary>
        /// Zero-precision forms turn decimals off, so "N0" gives false while "N2" or "P1" give
        /// true; an empty format also gives false.
        /// </summary>
        public bool ShowDecimals()
        {
            if (string.IsNullOrWhiteSpace(format))
            {
                return false;
            }

            if (format.Contains("N0") ||
                format.Contains("P0") ||
                format.Contains("C0"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Without suppression this returns the culture's own format. Otherwise it reuses the
        /// cached copy while the culture still hands out the same instance, and rebuilds the copy
        /// when it does not.
        /// </summary>
        public static NumberFormatInfo GetNumberFormatInfo(bool suppress)
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            var nf = culture.NumberFormat;
            if (!suppress)
            {
                // show currency symbols
                return nf;
            }

            if (ReferenceEquals(nf, baseFormatInfo) && suppressedFormatInfo != null)
            {
                // already created the suppressed version of this formatter, we can re-use it.
                return suppressedFormatInfo;
            }

            // A culture that also publishes format changes gets one live subscription, replacing
            // any earlier one, so the cache follows its updates.
            if (culture is IObservable<NumberFormatInfo> observable)
            {
                subscription?.Dispose();
                subscription =
                    observable.Subscribe((nfi) =>
                    {
                        // update the cached value when the numerical format changes
                        UpdateSuppressedFormat(nfi);
                    });
            }

            return UpdateSuppressedFormat(nf);
        }

        /// <summary>
        /// After clearing, FormattedValue returns empty text and every typed getter throws.
        /// </summary>
        internal void ClearValue()
        {
            valType = CellValueType.None;
        }

        /// <summary>
        /// Clone gives a writable copy, so the culture's own format, which may be read-only, is
        /// never modified.
        /// </summary>
        public static NumberFormatInfo UpdateSuppressedFormat(NumberFormatInfo baseFormat)
        {
            baseFormatInfo = baseFormat;
            suppressedFormatInfo = (NumberFormatInfo) baseFormat.Clone();
            suppressedFormatInfo.CurrencySymbol = "";
            return suppressedFormatInfo;
        }
    }
}
