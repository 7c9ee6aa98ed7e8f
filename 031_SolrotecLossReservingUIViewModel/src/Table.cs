/*
 * Provides the shared base for loss-reserving grid tables: it builds row headers from the
 * project's exposure dates, composes title fragments from the table's method types and project
 * settings, and answers per-cell formatting queries from grid parts. Row labels are rebuilt from
 * ProjectStructure.LiveCalculations.ExpDateProcessor in SetToDefaultValues, LoadFromMatlabResults,
 * RefreshLabels and ReCalculate, and are published through RowHeaderPart and RowHdr.
 * AddToMatlabInput writes the exposure length, exposure type and sheet identity into the shared
 * dictionary before passing it to the base class. Title refreshes arrive from a global object
 * through a weak event subscription made in each constructor.
 */
using Solrotec.LossReserving.UI.Common;
using SyvaLio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Solrotec.LossReserving.UI.ViewModel.DataProcessing;
using Solrotec.LossReserving.UI.ViewModel;
using System.Collections.Concurrent;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.Data.Net;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// The weak event listener lets the global refresh object notify tables through
    /// PropertyChangedEventManager; the formatting interfaces are answered by the virtual Get
    /// members below, which derived tables can override per cell.
    /// </summary>
    public abstract class Table : VMThatCanGenerateLabels, ISupportDynamicFormatting, INumberFormatInfoProvider, IFormatStringProvider, IWeakEventListener, ITableMetadata
    {
        /// <summary>
        /// Number of exposure periods from the project structure, or 0 while no structure is
        /// loaded.
        /// </summary>
        public int NumExp
        {
            get
            {
                if (this.ObjectManager.ProjectStructure != null)
                {
                    return this.ObjectManager.ProjectStructure.NumExpPeriods;
                }
                return 0;
            }
        }
        #region Header Attributes/Framework

        /// <summary>
        /// Created on first read of TableHeader and then reused.
        /// </summary>
        TableHeaderObject _TableHeader;

        #region Magic: This is how we keep bindings up to date
        /// <summary>
        /// An empty property name subscribes to every property change on the global object, and the
        /// manager delivers each one to ReceiveWeakEvent.
        /// </summary>
        private void ListenToSystemRefresh()
        {
            //appropriately keeps titles up to date
            System.ComponentModel.PropertyChangedEventManager.AddListener(Common.Global.SystemRefreshNotificationObject, this, String.Empty);
        }

        void SystemRefreshNotificationObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Title");
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only changes from the global refresh object raise a Title change; other events are
            // ignored, yet true is returned in every case.
            if (managerType == typeof(PropertyChangedEventManager) && sender == Common.Global.SystemRefreshNotificationObject)
            {
                SystemRefreshNotificationObject_PropertyChanged(sender, (PropertyChangedEventArgs)e);
            }
            return true;
        }
        #endregion

        #region ISupportDynamicFormatting Members
        public string ExpFormatString
        {
            get
            {
                return GetDateFormatForGraphs();
            }
        }

        /// <summary>
        /// These three arrays come straight from the label processor, and GetLabelProcessor raises
        /// their change notifications when it changes.
        /// </summary>
        public virtual double[] AccSerialDates 
        { 
            get 
            { return this.LabelProcessor.AccSerialDates; } 
        }
        public virtual double[] CalSerialDates 
        { 
            get 
            {return this.LabelProcessor.CalSerialDates; } 
        }
        public virtual double[] DevPeriods 
        { 
            get 
            { return this.LabelProcessor.DevPeriods; } 
        }

        /// <summary>
        /// As of date.
        /// </summary>
        public DateTime AsOfDate
        {
            get
            {
                DateTime tDT;
                // If the setting is null or not parseable, TryParse leaves tDT at
                // DateTime.MinValue, and that is what callers receive.
                DateTime.TryParse(this.ProjectSettings.AsOfDate, out tDT);

                return tDT;
            }
        }

        /// <summary>
        /// Gets the project's LabelProcessor and relays its changes.
        /// </summary>
        /// <returns></returns>
        protected override Solrotec.LossReserving.UI.ViewModel.DataProcessing.LabelProcessor GetLabelProcessor()
        {
            Solrotec.LossReserving.UI.ViewModel.DataProcessing.LabelProcessor labelProcessor = this.ObjectManager.ProjectStructure.LabelProcessor;
            // Re-raises the format string and the three axis arrays on any processor change, so
            // bound graphs and headers refresh together; ProjectStructure must already be set
            // here.
            System.ComponentModel.PropertyChangedEventManager.AddHandler(labelProcessor,
                            (s, e) =>
                            {
                                OnPropertyChanged(() => this.ExpFormatString);
                                OnPropertyChanged(() => this.AccSerialDates);
                                OnPropertyChanged(() => this.CalSerialDates);
                                OnPropertyChanged(() => this.DevPeriods);
                            }, String.Empty);
            return labelProcessor;
        }
        

        public TableHeaderObject TableHeader
        {
            get
            {
                // The header reads Title through a delegate, so later title changes appear without
                // rebuilding it; the segment is taken once, at first access.
                if (_TableHeader == null)
                {
                    _TableHeader = new TableHeaderObject(
                    new TableHeaderObjectParent(() => this.Title) { Segment = SegmentOwner }
                    );
                }
                return _TableHeader;
            }
        }

        public virtual NumberFormatInfo GetCellNumberFormatInfo(int column, int row)
        {
            // Null when there are no project settings; otherwise one project-wide format serves
            // every cell unless a derived table overrides this.
            return this.ProjectSettings?.DisplaySettings.NumberFormatInfo;
        }

        protected void SetNumberFormatInfo(MappedGridDataSource dataTable)
        {            
            // Each part is pointed back at this table for format strings and number formats, so
            // derived per-cell overrides take effect; the fixed format and red flag are copied
            // only when settings and display settings both exist.
            foreach (TablePart tp in dataTable.Parts)
            {
                tp.FormatProvider = this;
                tp.NumberFormatInfoProvider = this;
                if (this.ProjectSettings != null && this.ProjectSettings.DisplaySettings != null)
                {
                    tp.NumberFormatInfo = this.ProjectSettings.DisplaySettings.NumberFormatInfo;
                    tp.HasRedForeground = this.ProjectSettings.DisplaySettings.IsRed;
                }
            }
        }


        public virtual void FormatData(MappedGridDataSource dataTable)
        {
            // A null source is ignored; derived overrides can add their own formatting after
            // calling this.
            if (dataTable == null) { return; }

            SetNumberFormatInfo(dataTable);
            
            
        }

        public virtual string GetCellFormatString(int column, int row)
        {
            return string.Empty;
        }

        public virtual bool GetHasRedForeground(int column, int row)
        {
            // False when no project settings are loaded; otherwise the project-wide red flag
            // applies to every cell.
            return (this.ProjectSettings != null) && this.ProjectSettings.DisplaySettings.IsRed;
        }

        public virtual System.Windows.TextDecorationCollection GetTextDecoration(int column, int row)
        {
            return null;
        }

        public virtual bool UseCellFormatString
        {
            get
            {
                return false;
            }
        }

        #endregion

        public string CompositeTitle { set; get; }
        public string ShortName { set; get; }
        public bool IsAggregation { get; set; }
        public string[] RowHeaderPart
        {
            get { return _rowHeaderPart; }
            set
            {
                // Arrays compare by reference here, so assigning a new array with the same labels
                // still raises RowHeaderPart.
                if (Object.Equals(value, _rowHeaderPart))
                {
                    return;
                }
                _rowHeaderPart = value;
                OnPropertyChanged("RowHeaderPart");
            }
        } string[] _rowHeaderPart;
        protected string[] _RowHdr { set; get; }

        /// <summary>
        /// Filled by FormatRowHeadersByPeriodsLen with every row label except the last.
        /// </summary>
        public virtual string[] RowHdr
        {
            get
            {
                return _RowHdr;
            }
        }

        //leaving as a virtual function to be overridden by derived classes
        public virtual string TopLeftCorner
        {
            get
            {
                // Empty text when there are no project settings.
                string result = "";
                if (this.ProjectSettings != null)
                {
                    result = this.ProjectSettings.ExposureTypeByPeriod(true);
                }
                return result;
            }
        }

        public virtual string StochasticExposureType
        {
            get
            {
                // AddToMatlabInput writes no ExposureType key when this is empty.
                ProjectSettings settings = this.ProjectSettings;
                if (settings == null)
                {
                    return string.Empty;
                }
                else
                {
                    return settings.ExpoType.Stochastic;
                }
            }
        }

        public override void RefreshTopLeftCorner()
        {
            this.OnPropertyChanged(() => this.TopLeftCorner);
        }

        #endregion

        public int ExpLen
        {
            get
            {
                // Length of one exposure period, or 0 with no project structure; sent as
                // LenExpoPeriods by AddToMatlabInput.
                if (this.ObjectManager.ProjectStructure != null)
                {
                    return this.ObjectManager.ProjectStructure.LenExpPeriod;
                }
                return 0;
            }
        }
        public bool RunLocal { set; get; } = true;
        /// <summary>
        /// Titles start empty and the table is marked as not an aggregation.
        /// </summary>
        public Table()
        {
            ListenToSystemRefresh();
            ShortName = string.Empty;
            CompositeTitle = string.Empty;
            IsAggregation = false;
        }
        public Table(Solrotec.LossReserving.UI.ViewModel.Segment theMyLOB, Action<Table> initAction) : base(theMyLOB) 
        {
            // initAction receives this table right after base construction, before the refresh
            // subscription is made.
            initAction(this);
            ListenToSystemRefresh();
        }

        public string MackName { set; get; } = "MackPaid";
        #region Revised Headers

        private string _leftTitleLabel = String.Empty;
        private string _centerTitleLabel = String.Empty;
        private string _rightTitleLabel = String.Empty;
        /// <summary>
        /// Starts at 11, that is 1.1 times 10.
        /// </summary>
        private double _titleFontSize = 1.1 * 10;

        public string LeftTitleLabel
        {
            get { return this._leftTitleLabel; }
            set
            {
                this._leftTitleLabel = value;
                this.OnPropertyChanged(() => this.LeftTitleLabel);
            }
        }

        public string CenterTitleLabel
        {
            get { return this._centerTitleLabel; }
            set
            {
                this._centerTitleLabel = value;
                this.OnPropertyChanged(() => this.CenterTitleLabel);
            }
        }

        public string RightTitleLabel
        {
            get { return this._rightTitleLabel; }
            set
            {
                this._rightTitleLabel = value;
                this.OnPropertyChanged(() => this.RightTitleLabel);
            }
        }

        public double TitleFontSize
        {
            get { return this._titleFontSize; }
            set
            {
                this._titleFontSize = value;
                this.OnPropertyChanged(() => this.TitleFontSize);
            }
        }

        private TableExtension.eMethodTableTypes GetTableType()
        {
            return this.TableType;
        }
        private TableExtension.eMethodTableTypesEx GetTableTypeEx()
        {
            return this.TableTypeEx;
        }
        protected string GetSourceName(bool useShort = false)
        {
            // PaidGL tables always get the long wording, whatever useShort says.
            if (this.TableType == TableExtension.eMethodTableTypes.PaidGL)
            {
                useShort = false;
            }
            string retVal = string.Empty;
            // Extended types None, Frequency and Severity are named from the base method type, so
            // IncdBF with useShort true gives "Incurred"; other extended types are named from the
            // extended type alone, and unmatched types give an empty string.
            if (new[] { TableExtension.eMethodTableTypesEx.None, TableExtension.eMethodTableTypesEx.Frequency, TableExtension.eMethodTableTypesEx.Severity }.Contains(this.GetTableTypeEx()))
            {
                switch (this.GetTableType())
                {
                    case TableExtension.eMethodTableTypes.PaidCL:
                    case TableExtension.eMethodTableTypes.PaidBF:
                    case TableExtension.eMethodTableTypes.PaidCC:
                    case TableExtension.eMethodTableTypes.PaidPrior:
                    case TableExtension.eMethodTableTypes.PaidAfter:
                        retVal = useShort ? "Paid" : "Paid Loss";
                        break;
                    case TableExtension.eMethodTableTypes.IncdCL:
                    case TableExtension.eMethodTableTypes.IncdBF:
                    case TableExtension.eMethodTableTypes.IncdCC:
                    case TableExtension.eMethodTableTypes.IncdPrior:
                    case TableExtension.eMethodTableTypes.IncdAfter:
                        retVal = useShort ? "Incurred" : "Incurred Loss";
                        break;
                    case TableExtension.eMethodTableTypes.Summary:
                    case TableExtension.eMethodTableTypes.LOBAggr:
                        retVal = "Best Estimate";
                        break;
                    case TableExtension.eMethodTableTypes.HayneMLE_BQ: retVal = "Berquist Sherman"; break;
                    case TableExtension.eMethodTableTypes.HayneMLE_CC: retVal = "Cape Cod"; break;
                    case TableExtension.eMethodTableTypes.HayneMLE_CL: retVal = "Chain Ladder"; break;
                    case TableExtension.eMethodTableTypes.HayneMLE_HC: retVal = "Hoerl Curve"; break;

                }
            }
            else
            {
                switch (this.GetTableTypeEx())
                {
                    case TableExtension.eMethodTableTypesEx.Paid:
                    case TableExtension.eMethodTableTypesEx.Mack:
                        retVal = useShort ? "Paid" : "Paid Loss";
                        break;
                    case TableExtension.eMethodTableTypesEx.Incd:
                        retVal = useShort ? "Incurred" : "Incurred Loss";
                        break;
                }
            }
            
            return retVal;
        }

        protected string GetModelName()
        {
            string modelName = string.Empty;

            // Only extended type None is named from the base type, so Frequency and Severity reach
            // the second switch and give "Hayne MLE"; for example, extended type Mack gives "Mack
            // Bootstrap".
            if (this.GetTableTypeEx() == TableExtension.eMethodTableTypesEx.None)
            {
                switch (this.GetTableType())
                {
                    case TableExtension.eMethodTableTypes.PaidCL:
                    case TableExtension.eMethodTableTypes.PaidBF:
                    case TableExtension.eMethodTableTypes.PaidCC:
                    case TableExtension.eMethodTableTypes.IncdCL:
                    case TableExtension.eMethodTableTypes.IncdBF:
                    case TableExtension.eMethodTableTypes.IncdCC:
                    case TableExtension.eMethodTableTypes.Summary:
                        modelName = "ODP Bootstrap";
                        break;
                    case TableExtension.eMethodTableTypes.LOBAggr:
                        modelName = "ODP Bootstrap Aggregate";
                        break;
                }
            }
            else
            {
                switch (this.GetTableTypeEx())
                {
                    case TableExtension.eMethodTableTypesEx.Paid:
                    case TableExtension.eMethodTableTypesEx.Incd:
                        // Within Paid and Incd, only a PaidGL base type selects "GLM".
                        modelName = TableType == TableExtension.eMethodTableTypes.PaidGL ? "GLM" : "ODP Bootstrap";
                        break;
                    case TableExtension.eMethodTableTypesEx.Mack:
                        modelName = "Mack Bootstrap";
                        break;
                    case TableExtension.eMethodTableTypesEx.Severity:
                    case TableExtension.eMethodTableTypesEx.Frequency:
                        modelName = "Hayne MLE";
                        break;
                }
            }
            return modelName;
        }

        protected string GetSubModelName(bool useLeadingSpace = false)
        {
            string retVal = string.Empty;

            // Several base types share one method name: PaidCC, IncdCC and HayneMLE_CC all give
            // "Cape Cod", and both Mack types give "Chain Ladder"; unlisted types give an empty
            // string.
            switch (GetTableType())
            {
                case TableExtension.eMethodTableTypes.PaidBF:
                case TableExtension.eMethodTableTypes.IncdBF:
                    {
                        retVal = "Bornhuetter-Ferguson";
                        break;
                    }
                case TableExtension.eMethodTableTypes.HayneMLE_BQ:
                    {
                        retVal = "Berquist Sherman";
                        break;
                    }
                case TableExtension.eMethodTableTypes.PaidCC:
                case TableExtension.eMethodTableTypes.IncdCC:
                case TableExtension.eMethodTableTypes.HayneMLE_CC:
                    {
                        retVal = "Cape Cod";
                        break;
                    }
                case TableExtension.eMethodTableTypes.PaidCL:
                case TableExtension.eMethodTableTypes.IncdCL:
                case TableExtension.eMethodTableTypes.HayneMLE_CL:
                case TableExtension.eMethodTableTypes.Mack_Paid_Ultimate:
                case TableExtension.eMethodTableTypes.Mack_Paid_Time_Horizon:
                    {
                        retVal = "Chain Ladder";
                        break;
                    }
                case TableExtension.eMethodTableTypes.HayneMLE_HC:
                    {
                        retVal = "Hoerl Curve";
                        break;
                    }
            }
            // The space is added only to a non-empty name, so PaidCC with useLeadingSpace gives "
            // Cape Cod" while an unlisted type stays empty.
            if (!string.IsNullOrEmpty(retVal) & useLeadingSpace)
            {
                retVal = " " + retVal;
            }

            return retVal;
        }
        protected string GetAnalysis(bool useLeadingCommaAndSpace = false)
        {
            string retVal = string.Empty;
            // Only Severity and Frequency have analysis text; every other extended type gives an
            // empty string.
            switch (GetTableTypeEx())
            {
                case TableExtension.eMethodTableTypesEx.Severity:
                    {
                        retVal = "Incremental Severity";
                        break;
                    }

                case TableExtension.eMethodTableTypesEx.Frequency:
                    {
                        retVal = "Incremental Frequency";
                        break;
                    }
            }
            // The comma prefix is added whatever retVal holds, so an unlisted type with the flag
            // set gives ", ".
            if (!useLeadingCommaAndSpace)
            {
                return retVal;
            }
            else
            {
                return ", " + retVal;
            }
        }

        protected string AppendDiscountText(string input, bool usesDiscount)
        {
            string retVal = input;

            // Only Severity tables whose base type is not Summary get discount wording; all others
            // return input unchanged.
            if (this.GetTableTypeEx() == TableExtension.eMethodTableTypesEx.Severity)
            {
                //if not being computed, title is clean
                if (this.GetTableType() != TableExtension.eMethodTableTypes.Summary || this.TableTypeEx == TableExtension.eMethodTableTypesEx.Mack)
                {
                    // Any EnDiscRate other than "No" counts as discounting enabled, and
                    // usesDiscount then picks the suffix.
                    if (this.ProjectSettings != null && this.ProjectSettings.EnDiscRate != "No")
                    {
                        if (usesDiscount)
                        {
                            retVal += " (Discounted)";
                        }
                        else
                        {
                            retVal += " (Undiscounted)";
                        }
                    }
                }
            }

            return retVal;
        }

        protected string AppendKeywords(string input, bool usesDiscount, bool usesShifting = true)
        {
            // Non-Summary tables and Mack tables get only a discount suffix, so "Paid Loss" with
            // discounting on and usesDiscount false becomes "Paid Loss (Undiscounted)"; other
            // Summary tables go to AppendSummaryText, the only path where usesShifting matters.
            if (this.GetTableType() != TableExtension.eMethodTableTypes.Summary || this.TableTypeEx == TableExtension.eMethodTableTypesEx.Mack)
            {
                string retVal = input;

                if (this.ProjectSettings != null && (this.ProjectSettings.EnDiscRate != "No"))
                {
                    if (usesDiscount)
                    {
                        retVal += " (Discounted)";
                    }
                    else
                    {
                        retVal += " (Undiscounted)";
                    }
                }

                return retVal;
            }
            else
            {
                return AppendSummaryText(input, usesDiscount, usesShifting);
            }

            
        }

        protected string AppendSimOptions(string input)
        {
            string retVal = input;

            if (this.ProjectSettings != null)
            {
                // Non-Ultimate models, except Mack tables, get horizon and algorithm text.
                if ((this.ProjectSettings.ModelName != "Ultimate") && (this.TableTypeEx != TableExtension.eMethodTableTypesEx.Mack))
                {
                    // The placeholders put the development-period name {3} after the horizon and
                    // the model name {2} last: Horizon 1, period name "Year" and model "M" turn
                    // "T" into "T, 1-Year Time Horizon, M Algorithm".
                    retVal = string.Format("{0}, {1}-{3} Time Horizon, {2} Algorithm", input, this.ProjectSettings.Horizon
                        ,this.ProjectSettings.ModelName, this.ProjectSettings.DevelopmentPeriodDisplayName);
                }
                else
                {
                    // In the Ultimate or Mack case, only the Mack time-horizon type gets horizon
                    // text; every other type keeps input unchanged.
                    if(this.TableType == TableExtension.eMethodTableTypes.Mack_Paid_Time_Horizon)
                    {
                        retVal = string.Format("{0}, {1}-{2} Time Horizon Algorithm", input, this.ProjectSettings.Horizon,
                         this.ProjectSettings.DevelopmentPeriodDisplayName );
                    }
                    
                }
            }
            return retVal;
        }

        protected string AppendSummaryText(string input, bool usesDiscount, bool usesShifting)
        {
            // With shifting enabled, discounting on, usesShifting true and usesDiscount false,
            // "Paid Loss" becomes "Paid Loss (Weighted, Shifted, Undiscounted)".
            StringBuilder sb = new StringBuilder(input);

            sb.Append(" (Weighted");
            var tSettings = this.ProjectSettings;
            // The shifting flag is held by the segment's deterministic summary table, so both it
            // and the settings must be found before any qualifier is added.
            var tSummaryTable = this.SegmentOwner.FindObjectFromExportID(eDataObjectType.Summary_Deterministic_Calculations) as SummaryDeterministicTable;

            if (tSettings != null && tSummaryTable != null)
            {
                // Shift wording appears only when the summary table has shifting enabled.
                if (tSummaryTable.EnableShiftDist)
                {
                    if (usesShifting)
                    {
                        sb.Append(", Shifted");
                    }
                    else
                    {
                        sb.Append(", Unshifted");
                    }
                }

                if (tSettings.EnDiscRate != "No")
                {
                    if (usesDiscount)
                    {
                        sb.Append(", Discounted");
                    }
                    else
                    {
                        sb.Append(", Undiscounted");
                    }
                }
            }

            // The bracket is always closed, so with no settings or no summary table the result is
            // input followed by " (Weighted)".
            sb.Append(")");

            return sb.ToString();
        }

        protected string GetHeteroState()
        {
            // Only the Prior and After variants of Paid and Incd have a state; every other type
            // gives an empty string.
            switch (this.GetTableType())
            {
                case TableExtension.eMethodTableTypes.PaidPrior:
                case TableExtension.eMethodTableTypes.IncdPrior:
                    return "Prior To";
                case TableExtension.eMethodTableTypes.PaidAfter:
                case TableExtension.eMethodTableTypes.IncdAfter:
                    return "After";
                default:
                    return string.Empty;
            }
        }

        protected string GetCorrelation()
        {
            // Empty text when no settings are loaded.
            var tSettings = this.ProjectSettings;
            if (tSettings != null)
            {
                return tSettings.CorrType;
            }
            else
            {
                return String.Empty;
            }
        }

        protected bool GetIsUltimate()
        {
            var tSettings = this.ProjectSettings;
            if (tSettings != null)
            {
                // Ultimate is detected by the exact model name; with no settings the table counts
                // as not Ultimate.
                return tSettings.ModelName == "Ultimate";
            }
            else
            {
                return false;
            }
        }

        protected bool GetIsHayne()
        {
            // Decided by extended type alone, Frequency or Severity, whatever the base type.
            return (this.TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency || this.TableTypeEx == TableExtension.eMethodTableTypesEx.Severity);
        }

        

        #endregion

        #region Methods

        public string GetDataFormat()
        {
            // Month-year fallback used when no display settings exist.
            string result = "MM-yyyy";

            if ((this.ProjectSettings != null) && (this.ProjectSettings.DisplaySettings != null))
            {
                result = this.ProjectSettings.DisplaySettings.RowFormatDateFormatted;
            }

            return result;
        }

        protected string GetDateFormatForGraphs()
        {
            return this.GetDataFormat();
        }

        protected string GetDateFormatForTables()
        {
            string result = this.GetDataFormat();
            // Wraps the pattern as a composite format item, so "MM-yyyy" becomes "{0:MM-yyyy}" for
            // string.Format.
            result = "{0:" + result + "}";

            return result;
        }
        
        private void FormatRowHeadersByPeriodsLen(DateTime[] Labels, int ExposureLength)
        {
            // A null date array leaves the current headers untouched.
            if (null == Labels) { return; }

            string format = GetDataFormat();

            string[] labels = new string[Labels.Length];

            for (int i = 0; i < Labels.Length; i++)
            {
                // When the first exposure period includes all prior periods, its label is the word
                // "Prior" instead of a date.
                if (i == 0 && this.ProjectSettings != null && this.ProjectSettings.IsFirstExpPerIncAllPrior)
                {
                    labels[i] = "Prior";
                }
                else
                {
                    DateTime mDate = System.Convert.ToDateTime(Labels[i]);
                    labels[i] = mDate.ToString(format);
                }
            }
            
            this.RowHeaderPart = labels;
            VMBase.Resync(() => this.RowHeaderPart);

            // RowHdr drops the final label: five dates give five RowHeaderPart entries and four
            // RowHdr entries, and an empty array gives -1, which Take treats as zero.
            int numRows = this.RowHeaderPart.Count() - 1;
            IEnumerable<string> tRowHdr = this.RowHeaderPart.Take(numRows);
            _RowHdr = tRowHdr.ToArray();
            VMBase.Resync(() => this.RowHdr);

        }

        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            if (this.ObjectManager.ProjectStructure != null)
            {
                // Labels are rebuilt only once a project structure exists; otherwise the previous
                // labels stay.
                DateTime[] T1 = this.ObjectManager.ProjectStructure.LiveCalculations.ExpDateProcessor();

                FormatRowHeadersByPeriodsLen(T1, this.ExpLen);
            }
        }

        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string tStr;

            // The segment prefix from CreateLOBPrefix keeps keys distinct when several segments
            // share one dictionary.
            tStr = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "LenExpoPeriods";
            string valueLen = this.ExpLen.N_ToScalarString();
            KVPInfo.AddOrUpdate(tStr, valueLen);

            tStr = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "ExposureType";
            string valueExpo = this.StochasticExposureType;
            if (!string.IsNullOrEmpty(valueExpo))
            {
                // Newlines in the exposure type are sent as spaces.
                KVPInfo.AddOrUpdate(tStr, valueExpo.Replace('\n', ' '));
            }

            if ((this.SegmentOwner != null) && (!string.IsNullOrEmpty(this.SegmentOwner.Name)))
            {
                // SheetName and UID are written together only while no SheetName is present, so
                // the first named segment to get here sets them and later tables leave them alone.
                if (!KVPInfo.ContainsKey("SheetName"))
                {
                    tStr = "SheetName";
                    KVPInfo.Add(tStr, this.SegmentOwner.Name);
                    KVPInfo.Add("UID", this.SegmentOwner.UID);
                }
            }

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);

        }

        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Headers are refreshed before the base class reads the results, whatever the
            // dictionary holds.
            if (this.ObjectManager.ProjectStructure != null)
            {
                DateTime[] T1 = this.ObjectManager.ProjectStructure.LiveCalculations.ExpDateProcessor();
                FormatRowHeadersByPeriodsLen(T1, this.ExpLen);
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override void RefreshLabels()
        {
            if (this.ObjectManager.ProjectStructure != null)
            {
                DateTime[] T1 = this.ObjectManager.ProjectStructure.LiveCalculations.ExpDateProcessor();
                FormatRowHeadersByPeriodsLen(T1, this.ExpLen);
            }
        }

        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            // Labels are refreshed before the base recalculation, so changed exposure dates reach
            // the headers.
            RefreshLabels();

            return base.ReCalculate(OverrideDirtyFlag);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project key-value pairs use the MATLAB result layout, so loading is shared.
            return this.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        protected Solrotec.ReservePro.ObjectModel.Project RPProject
        {
            get
            {
                // Looked up once and cached; if no ReservePro project object is found, the field
                // stays null and the lookup repeats on the next read.
                if (_project == null)
                {
                    var rpProject = this.SegmentOwner.FindObjectFromExportID(eDataObjectType.ReservePro_Project) as ReservePro.Project;
                    if (rpProject != null)
                    {
                        _project = rpProject.GetRPProject();
                    }
                }
                return _project;
            }
        }

        private Solrotec.ReservePro.ObjectModel.Project _project;
        #endregion
        #region Validation

        public void UpdateBindings()
        {
            // An empty property name tells bindings that every property of this table has changed.
            OnPropertyChanged(string.Empty);
        }

        #endregion



    }
}
