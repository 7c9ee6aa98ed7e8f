/*
 * Exports one segment's grid to Excel and builds Excel number formats from the project's display
 * settings. A subclass fills the header arrays and overrides the data, format and title hooks.
 * Every hook here returns an empty array, -1 or an empty string, so a subclass that overrides none
 * exports only headers. RenderToExcel gets an ExcelPartsBuilder from a factory held by the service
 * locator, keyed by data object type and title, has it build from this object, then hands the
 * builder to an ExcelDirector. MakeFormatForExportToExcel turns one cell's display type, decimals
 * flag and value into an Excel format string.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.ViewModel.ExcelBuilder;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;

namespace Solrotec.LossReserving.UI.ViewModel.Export
{
    /// <summary>
    /// Holds the exported parts as settable arrays and exposes the remaining parts through virtual
    /// hooks that subclasses override.
    /// </summary>
    public abstract class ExportViewModel : IExportable
    {
        /// <summary>
        /// Used by FormatDate only. MakeFormatForExportToExcel reads the settings through
        /// SegmentOwner instead, so replacing this property does not change Excel number formats.
        /// </summary>
        public IDisplaySettingsProvider DisplaySettings
        {
            get;
            set;
        }
        
        /// <summary>
        /// One label per data column, excluding the grid's header column; typed object but filled
        /// with strings by the subclasses shown.
        /// </summary>
        public object[] ColumnHeaderPart
        {
            get;
            set;
        }

        /// <summary>
        /// One label per data row, excluding the grid's header row.
        /// </summary>
        public string[] RowHeaderPart
        {
            get;
            set;
        }

        /// <summary>
        /// Labels for the rows that follow a totals row; stays null unless a subclass assigns it.
        /// </summary>
        public string[] PostTotalDataRowHeaderPart
        {
            get;
            set;
        }

        public string SegmentName
        {
            get { return SegmentOwner.Name; }
        }

        public Segment SegmentOwner
        {
            get;
            private set;
        }

        /// <summary>
        /// Text for the cell above the row headers and left of the column headers; empty unless
        /// overridden.
        /// </summary>
        public virtual string TopLeftCorner
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Copies the display settings once at construction; a null segmentOwner, or a null Owner
        /// or Settings along the path, throws NullReferenceException here.
        /// </summary>
        public ExportViewModel(Segment segmentOwner)
        {
            SegmentOwner = segmentOwner;
            DisplaySettings = segmentOwner.Owner.Settings.DisplaySettings;
        }

        /// <summary>
        /// The empty defaults let the builder treat a view with no data part the same as one with
        /// zero rows.
        /// </summary>
        public virtual double[,] CloneDataPart()
        {
            return new double[0, 0];
        }

        public virtual double[,] ClonePostTotalDataPart()
        {
            return new double[0, 0];
        }

        public virtual string[,] GetCellFormatForExcel()
        {
            return new string[0, 0];
        }

        public virtual string[,] GetPostDataCellFormatForExcel()
        {
            return new string[0, 0];
        }

        public virtual bool[,] GetExcludedFactors()
        {
            return new bool[0, 0];
        }

        public virtual string[] GetInterpolatedAges()
        {
            return new string[0];
        }

        /// <summary>
        /// -1 means there is no row of interpolated ages.
        /// </summary>
        public virtual int GetInterpolatedAgesRowIndex()
        {
            return -1;
        }

        public virtual bool[,] GetSelected()
        {
            return new bool[0, 0];
        }

        public virtual string[] GetTotalCellFormatForExcel()
        {
            return new string[0];
        }

        /// <summary>
        /// Renders as the input object type and reports success without checking the export result.
        /// </summary>
        public virtual bool RenderToExcel()
        {
            RenderToExcel(eDataObjectType.ReservePro_InputVM);
            return true;
        }

        /// <summary>
        /// Order matters: the builder is created with the title first, then filled by Build, and
        /// only then exported by the director. If this object also implements IExportableProvider,
        /// the builder receives the object it supplies instead of this one.
        /// </summary>
        protected void RenderToExcel(eDataObjectType objectType = eDataObjectType.ReservePro_InputVM)
        {
            ExcelPartsBuilder excelPartsBuilder = ServiceLocator.Current.GetInstance<ExcelPartsBuilderFactory>().CreateInstance(objectType, GetExportTitle());
            IExportableProvider exportableProvider = this as IExportableProvider;
            excelPartsBuilder.Build(exportableProvider != null ? exportableProvider.GetExportable() : this);
            ServiceLocator.Current.GetInstance<ExcelDirector>().ExportToExcel(excelPartsBuilder);
        }

        /// <summary>
        /// Title used for a range export; falls back to the full export title unless overridden.
        /// </summary>
        public virtual string GetRangeExportTitle()
        {
            return GetExportTitle();
        }

        protected virtual string GetExportTitle()
        {
            return string.Empty;
        }

        public IExportable GetExportable()
        {
            return this;
        }
        /// <summary>
        /// With no display settings, "d" gives the current culture's short date pattern.
        /// </summary>
        public string FormatDate(DateTime dateTime)
        {
            string format = DisplaySettings == null ? "d" : DisplaySettings.DateFormatString;
            return dateTime.ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Builds the positive section from the digit pattern, then adds a semicolon and a negative
        /// section only when the value calls for one. Example: 1000 separator on, 2 decimals,
        /// Number, value -5, label "(1.1)", red on gives "#,##0.00;(#,##0.00)[Red][&lt;0]". A
        /// positive or NaN value gives only "#,##0.00".
        /// </summary>
        public string MakeFormatForExportToExcel(DisplayType displayType, bool showDecimals, double value, bool showCurrencySymbol = false)
        {
            ProjectSettings projectSettings = this.SegmentOwner.Owner.Settings; 
            bool use1000Separator = projectSettings.DisplaySettings.Use1000Separator;
            int NrOfDecimalPlaces = projectSettings.DisplaySettings.NrOfDecimalPlaces;
            int NrOfPercentDecimalPlaces = projectSettings.DisplaySettings.NrOfPercentDecimalPlaces;
            string CurrencySymbol = projectSettings.DisplaySettings.CurrencySymbol;
            string CurrencySymbolPosition = projectSettings.DisplaySettings.CurrencySymbolPosition;
            bool IsRed = projectSettings.DisplaySettings.IsRed;
            ProjectDisplayFormatSettings.NegativeNumberPatternColor NegativeNumbersFormat = projectSettings.DisplaySettings.NegativeNumbersFormat;
            StringBuilder format = new StringBuilder();
            // Percent cells take the percent decimal count and every other type takes the general
            // count. The count is used only when showDecimals is true, and a negative count makes
            // the string constructor throw.
            int decimals = (displayType == DisplayType.Percent ? NrOfPercentDecimalPlaces : NrOfDecimalPlaces );
            format.Append(use1000Separator ? @"#,##0" : @"0");
            if (showDecimals)
            {
                format.Append(".");
                format.Append(new string('0', decimals));
            }
            // The bare digit pattern is kept here so that each negative section repeats it without
            // any suffix or symbol added later.
            string number = format.ToString();
            if (displayType == DisplayType.Number)
            {                
                // A NaN value counts as non-negative, so it never gets a negative section.
                if ((!double.IsNaN(value)) && (value < 0))
                {
                    // A label other than the three handled leaves no negative section, but the red
                    // marker below is still appended.
                    if (NegativeNumbersFormat.Label == "(1.1)")
                    {
                        format.Append(";(");
                        format.Append(number);
                        format.Append(")");
                    }
                    else if (NegativeNumbersFormat.Label == "-1.1")
                    {
                        format.Append(";");
                        format.Append("-");
                        format.Append(number);
                    }
                    else if (NegativeNumbersFormat.Label == "1.1-")
                    {
                        format.Append(";");
                        format.Append(number);
                        format.Append("-");
                    }
                    if (IsRed)
                    {
                        format.Append("[Red][<0]");
                    }
                }
            }
            else if (displayType == DisplayType.Percent)
            {              
                // The percent suffix goes on the positive section first, and the negative section
                // repeats it after the minus sign.
                format.Append(" %");
                if ((!double.IsNaN(value))&&(value < 0))
                {
                    format.Append(";");
                    format.Append("-");
                    format.Append(number);
                    format.Append(" %");
                }
            }
            else if (displayType == DisplayType.Currency)
            {
                if (showCurrencySymbol)
                {
                    // "¤1.1" puts the symbol in front of the number; any other position puts it
                    // after.
                    if (CurrencySymbolPosition == "¤1.1")
                    {
                        if ((value >= 0) || (double.IsNaN(value)))
                        {
                            var currencyFormat = new StringBuilder();
                            currencyFormat.Append(@"[$" + CurrencySymbol + "] ");
                            format.Insert(0, currencyFormat);
                        }
                        else if (value <= -1 || showDecimals)
                        {
                            var currencyFormat = new StringBuilder();
                            currencyFormat.Append(@"[$" + CurrencySymbol + "] ");
                            if (NegativeNumbersFormat.Label == "(1.1)")
                            {
                                // Traced with symbol "€" and pattern "#,##0.00": the prefix gives
                                // "[$€] #,##0.00", which is saved, wrapped in parentheses and then
                                // placed before them with a semicolon, giving "[$€] #,##0.00;([$€]
                                // #,##0.00)".
                                format.Insert(0, currencyFormat);
                                var firstNumber = format.ToString();
                                format.Insert(0, "(");
                                format.Append(")");
                                var tmp = firstNumber + ";";
                                format.Insert(0, tmp);
                            }
                            else if (NegativeNumbersFormat.Label == "-1.1")
                            {
                                format.Insert(0, currencyFormat);
                                format.Append(";");
                                format.Append(currencyFormat);
                                format.Append("-");
                                format.Append(number);
                            }
                            else if (NegativeNumbersFormat.Label == "1.1-")
                            {
                                format.Insert(0, currencyFormat);
                                format.Append(";");
                                format.Append(currencyFormat);
                                format.Append(number);
                                format.Append("-");
                            }
                            if (IsRed)
                            {
                                format.Append("[Red][<0]");
                            }
                        }
                    }
                    else
                    {
                        // The symbol follows the number as " [$symbol]". Each negative-label
                        // branch below adds it to both sections.
                        if ((value >= 0) || (double.IsNaN(value)))
                        {
                            var currencyFormat = @" [$" + CurrencySymbol + @"]";                            
                            format.Append(currencyFormat);
                        }
                        else if (value <= -1 || showDecimals)
                        {
                            var currencyFormat = @" [$" + CurrencySymbol + @"]";
                            if (NegativeNumbersFormat.Label == "(1.1)")
                            {
                                format.Append(currencyFormat);
                                format.Append(";");
                                format.Append("(");
                                format.Append(number);
                                format.Append(currencyFormat);                               
                                format.Append(")");
                            }
                            else if (NegativeNumbersFormat.Label == "-1.1")
                            {
                                format.Append(currencyFormat);                           
                                format.Append(";");
                                format.Append("-");
                                format.Append(number);
                                format.Append(currencyFormat);
                                
                            }
                            else if (NegativeNumbersFormat.Label == "1.1-")
                            {
                                format.Append("-");
                                format.Append(currencyFormat);
                                format.Append(";");
                                format.Append(number);
                                format.Append("-");
                                format.Append(currencyFormat);
                            }
                            if (IsRed)
                            {
                                format.Append("[Red][<0]");
                            }
                        }
                    }
                }
                else
                {
                    // Unlike the Number branch, this test does not check the sign. When
                    // showDecimals is true, a negative section is added for positive and NaN
                    // values as well.
                    if (value <= -1 || showDecimals)
                    {
                        if (NegativeNumbersFormat.Label == "(1.1)")
                        {
                            format.Append(";(");
                            format.Append(number);
                            format.Append(")");
                        }
                        else if (NegativeNumbersFormat.Label == "-1.1")
                        {
                            format.Append(";");
                            format.Append("-");
                            format.Append(number);
                        }
                        else if (NegativeNumbersFormat.Label == "1.1-")
                        {
                            format.Append(";");
                            format.Append(number);
                            format.Append("-");
                        }
                        if (IsRed)
                        {
                            format.Append("[Red][<0]");
                        }
                    }
                }
            }
            return format.ToString();
        }
    }
}
