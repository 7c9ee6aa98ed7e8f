/*
 * Holds the single row of tail-factor assumptions for one segment's paid, incurred or Mack table.
 * The row has a mean, a standard deviation, two suggested deviations, minimum and maximum caps,
 * lower and upper percentiles and a decay factor. Which columns apply is decided by an attached
 * TailFactor options object. Its PropertyChanged events re-raise notifications for the dependent
 * columns, refresh ForceZeroPeriods and force ReCalculate, which recomputes the percentiles
 * through the project's live CalculationCore. Values go out to Matlab and come back through
 * prefixed key/value dictionaries, persist through Serialize, and reach the API as a nine-cell
 * matrix or as per-ID scalars; several setters validate and show a message box on rejection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Solrotec.LossReserving.UI.ViewModel;
using SyvaLio;
using Solrotec.LossReserving.UI.Common;
using Belnevan.Client.Common;
using Belnevan.Client.BIL.BusinessLogic;
using MessageBox = System.Windows.MessageBox;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// One row of nine columns: ColDataN lines up with ColumnHeaders[N-1] as set in
    /// SetToDefaultValues, so ColData1 is the mean, ColData5 and ColData6 the minimum and maximum
    /// caps, and ColData9 the exponential decay factor.
    /// </summary>
    public class TailFactorsTable : Table
    {

        /// <summary>
        /// Plain flag, unlike the other Enabled properties, which follow the attached Options once
        /// one is set.
        /// </summary>
        private bool _ColData1Enabled;
        public bool ColData1Enabled
        {
            get { return _ColData1Enabled; }
            set { _ColData1Enabled = value; }
        }

        private double _ColData1;
        /// <summary>
        /// The mean is the only column whose setter branches on the caps option; a rejected value
        /// leaves the stored mean unchanged and only shows a message box.
        /// </summary>
        public double ColData1
        {
            get { return _ColData1; }
            set 
            {
                // Reads Options without a null check, so Options must be attached before this
                // setter is used; SetToDefaultValues writes the backing field directly for that
                // reason.
                if (this.Options.EnableTFCaps == true)
                {
                    // Comparisons with NaN are false, so while the stored minimum or maximum is
                    // NaN (the default) any value is accepted here. Example: min 1.0, max 1.2,
                    // value 1.3 gives 1.3 > 1.2, so it is rejected; with both caps NaN, 1.3 is
                    // stored.
                    if (!(value < ColData5 || value > ColData6))
                    {
                        _ColData1 = value;
                        // Runs after the store so ForceZeroPeriods reflects the new mean.
                        AdjustPeriods();
                    }
                    else
                        MessageBox.Show("'Mean' value must be greater than or equal to the 'Minimum' value and less than or equal to the 'Maximum' value", "Invalid Data", MessageBoxButton.OK);
                }
                else
                {
                    // NaN fails this test, so without caps a blank mean is rejected rather than
                    // stored.
                    if (value >= 0)
                    {
                        _ColData1 = value;
                        AdjustPeriods();
                    }
                    else
                        MessageBox.Show("'Mean' value must be greater than or equal to zero", "Invalid Data", MessageBoxButton.OK);
                }
            }
        }

        private bool _ColData2Enabled;

        /// <summary>
        /// While options are attached this follows Options.EnableTFDist; the backing field is read
        /// only when Options is null, so setting it has no visible effect afterwards.
        /// </summary>
        public bool ColData2Enabled
        {
            get
            {
                if (this.Options != null)
                    return this.Options.EnableTFDist;
                else
                    return _ColData2Enabled;
            }
            set { _ColData2Enabled = value; }
        }

        private double _ColData2;
        public double ColData2
        {
            get
            {
                // When the distribution is off, or no options are attached, the deviation reads as
                // 0 whatever is stored. Exports, AdjustPeriods and GetObjectData therefore all see
                // 0 in that state.
                if (!EnableTailFactorDist)
                {
                    return 0;
                }
                return _ColData2;
            }
            set 
            {
                // NaN is accepted so a blank deviation can be stored; a negative value is dropped,
                // with a message only when the distribution option is on.
                if (value >= 0 || Double.IsNaN(value))
                {
                    _ColData2 = value;
                    AdjustPeriods();
                }
                else if (this.Options.EnableTFDist)
                    MessageBox.Show("'Standard Deviation' value must be '0.0 <= Value'", "Invalid Data", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Suggested deviations are service results: loaded from Matlab output, reset to NaN by
        /// RemoveServiceProvidedData, and never validated.
        /// </summary>
        public double ColData3 { get; set; }
        public double ColData4 { get; set; }

        private bool _EnableColData5;
        /// <summary>
        /// Follows Options.EnableTFCaps when options are attached, the same as ColData6Enable.
        /// </summary>
        public bool ColData5Enable
        {
            get
            {
                if (this.Options != null)
                    return this.Options.EnableTFCaps;
                else
                    return _EnableColData5;
            }
            set { _EnableColData5 = value; }
        }

        private double _ColData5;
        public double ColData5
        {
            get
            {
                // Reads as NaN while caps are off, so the UI and GetObjectData show a blank
                // minimum even though the stored value survives in the backing field.
                if (this.Options != null && this.Options.EnableTFCaps)
                    return _ColData5;
                else 
                    return Double.NaN;
            }
            set
            {
                // Rejects a minimum above the current mean, e.g. mean 1.05 and minimum 1.1. A NaN
                // minimum passes because the comparison is false.
                if (!(ColData1 < value))
                    _ColData5 = value;
                else
                    MessageBox.Show("'Mean' value must be greater than or equal to the 'Minimum' value", "Invalid Data", MessageBoxButton.OK);
            }
        }

        private bool _EnableColData6;
        public bool ColData6Enable
        {
            get 
            {
                if (this.Options != null)
                    return this.Options.EnableTFCaps;
                else
                    return _EnableColData6; 
            }
            set { _EnableColData6 = value; }
        }

        private double _ColData6;
        public double ColData6
        {
            get 
            {
                if (this.Options != null && this.Options.EnableTFCaps)
                    return _ColData6;
                else
                    return Double.NaN;
            }
            set
            {
                // Mirror of the minimum check: a maximum below the mean is rejected, and NaN
                // passes.
                if (!(ColData1 > value))
                    _ColData6 = value;
                else
                    MessageBox.Show("'Mean' value must be less than or equal to the 'Maximum' value", "Invalid Data", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Lower and upper percentiles of the tail factor, computed in UpdatePercentiles and reset
        /// to 1 by RemoveServiceProvidedData.
        /// </summary>
        public double ColData7 { get; set; }                // eConnection_TF_PERCENTILE_LOWER
        public double ColData8 { get; set; }                // eConnection_TF_PERCENTILE_UPPER

        private bool _ColData9Enabled;
        /// <summary>
        /// Follows Options.EnableExtrapTail when options are attached.
        /// </summary>
        public bool ColData9Enabled
        {
            get 
            {
                if (this.Options != null)
                    return this.Options.EnableExtrapTail;
                else
                    return _ColData9Enabled; 
            }
            set { _ColData9Enabled = value; }
        }

        private double _ColData9;
        public double ColData9                              // eConnection_DecayFactor
        {
            get { return _ColData9; }
            set 
            {
                // Stores the value before checking it, so an out-of-range decay factor is kept and
                // only warned about, while NaN is kept silently. The setter allows 0 and 1, but
                // ValidateData requires a value strictly between them when extrapolation is on.
                _ColData9 = value;
                if (!(value >= 0.0 && value <= 1.0))
                {
                    if (!Double.IsNaN(value))
                    {
                        MessageBox.Show("'Exponential Decay Factory' value must be '0.0 <= Value <= 1.0'", "Invalid Data", MessageBoxButton.OK);
                    }
                }
            }
        }

        /// <summary>
        /// Percentile levels as fractions; UpdatePercentiles clamps them to [0, 1] and uses them
        /// for both the percentile calculation and the header text.
        /// </summary>
        public double RatioDist_Lower { get; set; }         // Double.NaN - default
        public double RatioDist_Upper { get; set; }         // Double.NaN - default

        protected override string InternalTitle
        {
            get
            {
                // The false argument is passed straight to the base GetSourceName.
                var Source = GetSourceName(false);

                return string.Format("{0} Tail Factor Assumptions – {1}", GetModelName(), Source);
            }
        }

        /// <summary>
        /// Nine header strings; entries 6 and 7 are rewritten by UpdatePercentiles to match the
        /// current percentile levels.
        /// </summary>
        public string[] ColumnHeaders { get; set; }

        // For Use with Sub-Object Functions
        public string[] SubObjectIDs { get; set; }      // ObjectExportNames

        public string TopLeftCorner { get; set; }
        public string RowHdrPart { get; set; }          // Incurred or Paid

        #region Options

        private TailFactor _tailFactorOptionsInstance;
        /// <summary>
        /// Only one options object drives this table. The setter unhooks the previous one before
        /// hooking the new one, so events are not handled twice, and assigning null just detaches.
        /// </summary>
        public TailFactor Options
        {
            get => _tailFactorOptionsInstance;
            set
            {
                if (_tailFactorOptionsInstance != null)
                    _tailFactorOptionsInstance.PropertyChanged -= OnOptionChanged;

                _tailFactorOptionsInstance = value;

                if (value != null)
                {
                    // Pushes ForceZeroPeriods onto the new options straight away, before any
                    // option event arrives.
                    AdjustPeriods();
                    _tailFactorOptionsInstance.PropertyChanged += OnOptionChanged;
                }
            }
        }
        /// <summary>
        /// Maps option names to the table properties that derive from them. Every event, including
        /// names not listed, ends in a forced ReCalculate.
        /// </summary>
        void OnOptionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "EnableTFCaps")
            {
                OnPropertyChanged(() => ColData5);
                OnPropertyChanged(() => ColData6);
                OnPropertyChanged(() => ColData5Enable);
                OnPropertyChanged(() => ColData6Enable);
            }
            else if (e.PropertyName == "EnableExtrapTail")
            {
                OnPropertyChanged(() => ColData9Enabled);
                OnPropertyChanged(() => ColData9);
            }
            else if (e.PropertyName == "EnableTFDist")
            {
                OnPropertyChanged(() => ColData2);
                OnPropertyChanged(() => ColData2Enabled);
                // Turning the distribution on or off changes what ColData2 returns, which can flip
                // ForceZeroPeriods.
                AdjustPeriods();
            }
            else if (e.PropertyName == "ExtrapNYears")
            {
                // The extrapolation length has no column of its own; it only re-applies the
                // ForceZeroPeriods rule.
                AdjustPeriods();
            }
            ReCalculate(true);
        }
        /// <summary>
        /// ForceZeroPeriods is true exactly when the mean is 1 and the effective deviation is 0.
        /// The defaults 1.0 and 0.0 give true, a mean of 1.02 gives false, and with the
        /// distribution off a mean of 1 alone is enough. The test uses exact equality, so 1.0000001
        /// does not count.
        /// </summary>
        void AdjustPeriods()
        {
            if (Options == null)
                return;

            if (ColData1 == 1 && ColData2 == 0)
            {
                Options.ForceZeroPeriods = true;
            }
            else
            {
                Options.ForceZeroPeriods = false;
            }
        }

        /// <summary>
        /// Null-safe: both flags read false while no options are attached.
        /// </summary>
        bool EnableTailFactor => Options?.EnableExtrapTail == true;

        bool EnableTailFactorDist => Options?.EnableTFDist == true;

        #endregion Options

        #region Additional Propertiess
        protected override eDataObjectType _ExportID
        {
            get
            {
                // Since Paid and Incd are the same type (defns) we need to check the owner
                TableExtension.eMethodTableTypesEx TableTypeEx = this.GetTableTypeExEnum();

                switch (TableTypeEx)
                {
                    case TableExtension.eMethodTableTypesEx.Paid:
                        return eDataObjectType.ODP_Bootstrap_Paid_Loss_Tail_Factors;
                    case TableExtension.eMethodTableTypesEx.Mack:
                        return eDataObjectType.Mack_Diagnostics_TailFactorTable;
                    default:
                        return eDataObjectType.ODP_Bootstrap_Incd_Loss_Tail_Factors;
                }
            }
        }

        /// <summary>
        ///     Row 1 Has multiple values depending on whether it is a Paid or Incurred Table
        /// </summary>
        public string Row1Header
        {
            get
            {
                // Mack tables are labelled as paid loss here, the same as the paid ODP table.
                string LossTypeStr = null;

                switch (_ExportID)
                {
                    case eDataObjectType.ODP_Bootstrap_Paid_Loss_Tail_Factors:
                    case eDataObjectType.Mack_Diagnostics_TailFactorTable:
                        LossTypeStr = "Paid Loss";
                        break;
                    case eDataObjectType.ODP_Bootstrap_Incd_Loss_Tail_Factors:
                        LossTypeStr = "Incurred Loss";
                        break;
                    default:
                        break;
                }
                return LossTypeStr;
            }
        }
        #endregion Additional Propertiess

        #region Constructors
        /// <summary>
        /// Leaves every field at its type default, with ColumnHeaders null, until
        /// SetToDefaultValues runs.
        /// </summary>
        public TailFactorsTable() { }

        /// <summary>
        ///     TailFactorsTable Constructor
        /// </summary>
        public TailFactorsTable(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            // Fills headers and defaults right after the base constructor, which receives the
            // owning segment and the init callback.
            SetToDefaultValues();
        }
        #endregion Constructors

        #region Interface
        /// <summary>
        /// Writes backing fields directly to bypass setter validation, message boxes and
        /// AdjustPeriods, which may not have options yet. Defaults: mean 1, deviation 0, caps NaN,
        /// percentiles 1, decay 0.25, levels 2.5% and 97.5%.
        /// </summary>
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();

            ColumnHeaders = new string[9] { "Mean", "Standard \nDeviation", "Suggested \nStandard \nDeviation using \nRe-Sampling", "Suggested \nStandard \nDeviation using \nMurphy", "Minimum", "Maximum", "2.5% Percentile", "97.5% Percentile", "Exponential \nDecay Factor" };
            TopLeftCorner = "Tail Factor:";
            // Combines the table type's text with " Loss" for the row header.
            RowHdrPart = this.GetTableTypeEx() + " Loss";

            _ColData1 = 1.0;
            this._ColData2 = 0.0;
            this.ColData3 = Double.NaN;
            this.ColData4 = Double.NaN;
            this._ColData5 = Double.NaN;
            this._ColData6 = Double.NaN;
            this.ColData7 = 1.0;
            this.ColData8 = 1.0;
            this._ColData9 = 0.25;
            this.RatioDist_Lower = 0.025;
            this.RatioDist_Upper = 0.975;
        }

        /// <summary>
        ///     Add Named KVP items to the named Matlab Inputs
        ///         - This has context specific data to include
        /// <summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Keys are this prefix plus the mapped name, so several segments can share one
            // dictionary without clashing.
            string LOBPrefix = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex);
            string key;
            string value;

            key = LOBPrefix + this.GetMapName("","_TFMean");
            value = ColData1.N_ToScalarString();
            // AddOrUpdate lets repeated exports overwrite earlier entries instead of failing on
            // duplicate keys.
            KVPInfo.AddOrUpdate(key, value);

            key = LOBPrefix + this.GetMapName("","_TFStDev");
            // Goes through the getter, so a disabled distribution is exported as 0.
            value = ColData2.N_ToScalarString();
            KVPInfo.AddOrUpdate(key, value);

            key = LOBPrefix + this.GetMapName("","SuggStDevResampling");
            value = ColData3.N_ToScalarString();
            KVPInfo.AddOrUpdate(key, value);

            key = LOBPrefix + this.GetMapName("","SuggStDevMurphy");
            value = ColData4.N_ToScalarString();
            KVPInfo.AddOrUpdate(key, value);

            key = LOBPrefix + this.GetMapName("","_TFMin");
            // Minimum, maximum and decay are read from the backing fields, so stored caps are
            // exported even while the caps option is off.
            value = _ColData5.N_ToScalarString();
            KVPInfo.AddOrUpdate(key, value);

            key = LOBPrefix + this.GetMapName("","_TFMax");
            value = _ColData6.N_ToScalarString();
            KVPInfo.AddOrUpdate(key, value);

            key = LOBPrefix + this.GetMapName("","_TF_PERCENTILE_LOWER");
            value = ColData7.N_ToScalarString();
            KVPInfo.AddOrUpdate(key, value);

            key = LOBPrefix + this.GetMapName("","_TF_PERCENTILE_UPPER");
            value = ColData8.N_ToScalarString();
            KVPInfo.AddOrUpdate(key, value);

            key = LOBPrefix + this.GetMapName("","_DecayFactor");
            value = _ColData9.N_ToScalarString();
            KVPInfo.AddOrUpdate(key, value);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }


        /// <summary>
        ///     Load Named KVP items from the named Matlab Results
        ///         - This has context specific data to include
        /// <summary>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string LOBPrefix = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex);
            string key;
            string value = string.Empty;

            key = LOBPrefix + this.GetMapName("","_TFMean");
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                ColData1 = value.N_ToDouble();
            }
            key = LOBPrefix + this.GetMapName("","_TFStDev");
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                ColData2 = value.N_ToDouble();
            }
            key = LOBPrefix + this.GetMapName("","SuggStDevResampling");
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                ColData3 = value.N_ToDouble();
            }
            key = LOBPrefix + this.GetMapName("","SuggStDevMurphy");
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                ColData4 = value.N_ToDouble();
            }
            key = LOBPrefix + this.GetMapName("","_TFMin");
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                ColData5 = value.N_ToDouble();
            }
            key = LOBPrefix + this.GetMapName("","_TFMax");
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                // Written to the backing field, so no mean comparison or popup applies to the
                // maximum here.
                _ColData6 = value.N_ToDouble();
            }
            key = LOBPrefix + this.GetMapName("","_TF_PERCENTILE_LOWER");
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                ColData7 = value.N_ToDouble();
            }
            key = LOBPrefix + this.GetMapName("","_TF_PERCENTILE_UPPER");
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                ColData8 = value.N_ToDouble();
            }
            key = LOBPrefix + this.GetMapName("","_DecayFactor");
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                // Decay is written directly, skipping the range warning in its setter.
                _ColData9 = value.N_ToDouble();
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        ///     Remove anything from TailFactorTable that doesnt belong in File
        ///         - Number of Columns will not change
        ///         - Individual cells will change
        /// </summary>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            this.ColData3 = Double.NaN;
            this.ColData4 = Double.NaN;
            this.ColData7 = 1;
            this.ColData8 = 1;

            base.RemoveServiceProvidedData(includeAssumptions);
        }

        /// <summary>
        ///     First try to update the Percentiles around the mean, this could be done in another area.
        ///     <param name="refreshUI">
        ///         Should the percentile values be Refreshed in UI.  They are set default to false, so updates dont impact the UI, until
        ///         it has been recalculated and Updateded
        ///     </param>
        /// </summary>
        void UpdatePercentiles(bool refreshUI = false)
        {
            // Without a project structure or options, no values change; only the optional UI
            // refresh below still runs.
            if (ObjectManager.ProjectStructure != null && Options != null)
            {
                // Else we can't do anything
                var theProjStruct = ObjectManager.ProjectStructure;

                string distType;

                // With the distribution off, the processor is asked for type "None".
                if (Options?.EnableTFDist == true)
                {
                    distType = Options.TFDist;
                }
                else
                {
                    distType = "None";       // Normal
                }
                   
                // Clamps a percentile level into [0, 1], e.g. 1.3 becomes 1.0 and -0.1 becomes
                // 0.0.
                Func<double, double> setAsPercentillic = (v) => System.Math.Max(0.0, System.Math.Min(1.0, v));

                RatioDist_Lower = setAsPercentillic(RatioDist_Lower);
                RatioDist_Upper = setAsPercentillic(RatioDist_Upper);

                // Case-insensitive match on the distribution name.
                if (String.Compare(distType, "normal", true) == 0)
                {
                    if (ColData2 < 0)
                        ColData2 = 0.0;
                }
                CalculationCore core = theProjStruct.LiveCalculations;
                // Left and right percentiles come from two calls with the same mean, effective
                // deviation and levels, differing only in the side requested.
                this.ColData7 = core.TFDistPercentileProcessor(CalculationCore.PercentilType.Left, ColData1, ColData2, RatioDist_Lower, RatioDist_Upper, distType);
                this.ColData8 = core.TFDistPercentileProcessor(CalculationCore.PercentilType.Right, ColData1, ColData2, RatioDist_Lower, RatioDist_Upper, distType);

                // With N1 formatting, 0.025 gives "2.5 Percentile"; this text has no % sign,
                // unlike the default header.
                ColumnHeaders[6] = (RatioDist_Lower * 100.0).ToString("N1") + " Percentile";
                ColumnHeaders[7] = (RatioDist_Upper * 100.0).ToString("N1") + " Percentile";
            }

            if (refreshUI)
            {
                // Resync runs before each change notification so bound views pick up the new
                // percentile value.
                VMBase.Resync(() => ColData7);
                OnPropertyChanged(() => ColData7);      // Only these two percentile values can change during updates
                VMBase.Resync(() => ColData8);
                OnPropertyChanged(() => ColData8);      // Only these two percentile values can change during updates
            }
        }

        /// <summary>
        /// Public route to recompute the percentiles and push them to the UI at once.
        /// </summary>
        public void UpdateSource()
        {
            UpdatePercentiles(true);
        }

        /// <summary>
        /// Percentiles are recomputed only when the table is dirty or the caller forces it, and
        /// without a UI refresh; the base ReCalculate runs in every case.
        /// </summary>
        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            if (NeedsCalculating || OverrideDirtyFlag)
            {
                UpdatePercentiles();

                Invalidate();
            }
            return base.ReCalculate(OverrideDirtyFlag);
        }

        /// <summary>
        ///     Export KVPInfo to Project
        /// </summary>
        /// <param name="KVPInfo">
        ///     dictionary of things that need to be exported
        /// </param>
        /// <param name="SegmentIndex"></param>
        /// <returns>
        ///     True if it has results in object.
        ///     False otherwise
        /// </returns>
        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project files use the same keys as Matlab results, so loading a project reuses that
            // path with all its setter validation.
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }


        /// <summary>
        ///     Serializing
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => ColData1, "TFMean");
            serializer.Serialize(() => ColData2, "TFStDev");
            serializer.Serialize(() => ColData3, "SuggStDevResampling");
            serializer.Serialize(() => ColData4, "SuggStDevMurphy");
            serializer.Serialize(() => ColData5, "TFMin");
            serializer.Serialize(() => ColData6, "TFMax");
            serializer.Serialize(() => ColData9, "DecayFactor");
            serializer.Serialize(() => RatioDist_Lower);
            serializer.Serialize(() => RatioDist_Upper);
            if (isLoading)
            {
                // Convert Data to proper location
                serializer.Serialize(() => ColData9, "TF_PERCENTILE_UPPER");
            }
        }

        /// <summary>
        ///     Table Validation
        /// </summary>
        public override bool ValidateData(DataValidation.ModelClass ForClass = DataValidation.ModelClass.All, params DataValidation.ModelExecutionTypes[] ForServiceType)
        {
            // With no execution types given, validation passes without checking anything.
            bool passed = true;
            if (ForServiceType == null || ForServiceType.Length == 0)
                return passed;

            // Each table kind checks against its own options object and its own set of model
            // execution types; any other export ID passes.
            switch (GetObjectExportID())
            {
                case eDataObjectType.ODP_Bootstrap_Paid_Loss_Tail_Factors:
                    // For the paid table, the None execution type also counts as a match.
                    Func<DataValidation.ModelExecutionTypes, bool> whereLambda = model => model == DataValidation.ModelExecutionTypes.None ||
                                                           model == DataValidation.ModelExecutionTypes.Paid_ODP_BF ||
                                                           model == DataValidation.ModelExecutionTypes.Paid_ODP_CAPE_COD;
                    var paidTailFactorOptions = (TailFactor)SegmentOwner.FindObjectFromExportID(eDataObjectType.Paid_TailFactorOptions);
                    if (ForServiceType.Any(whereLambda) && paidTailFactorOptions.EnableExtrapTail)
                    {
                        // The decay factor must lie strictly between 0 and 1: 0.25 passes, while
                        // 1.0 and 0.0 fail.
                        if (!(ColData9 > 0.0 && ColData9 < 1.0))
                        {
                            // Adds one report item for each matching execution type, so two
                            // matching models give two entries.
                            foreach (var forModelExecution in ForServiceType.Where(whereLambda))
                            {
                                // Add a (Segment, ModelOption) item  to Validation report
                                VMBase.Validation.AddItem(VMBase.Validation.FullNameMap[forModelExecution], SegmentOwner.Name, "ODP Model Options - Paid", " 'Exponential Decay Factor' must contain values between 0 and 1 when 'Extrapolate Tail Factor' is selected", this);
                            }

                            passed = false;
                        }
                    }
                    break;
                case eDataObjectType.ODP_Bootstrap_Incd_Loss_Tail_Factors:
                    Func<DataValidation.ModelExecutionTypes, bool> whereLambdaIncd =
                        model =>
                            model == DataValidation.ModelExecutionTypes.Incurred_ODP_ChainLadder ||
                            model == DataValidation.ModelExecutionTypes.Incurred_ODP_BF ||
                            model == DataValidation.ModelExecutionTypes.Incurred_ODP_Cape_Cod;
                    var incdTailFactorOptions =
                        (Solrotec.LossReserving.UI.ViewModel.TailFactor)
                            SegmentOwner.FindObjectFromExportID(eDataObjectType.Incd_TailFactorOptions);
                    // Same rule as the paid case, checked against the incurred options object.
                    if (ForServiceType.Any(whereLambdaIncd) && incdTailFactorOptions.EnableExtrapTail)
                    {
                        if (!(ColData9 > 0.0 && ColData9 < 1.0))
                        {
                            foreach (var forModelExecution in ForServiceType.Where(whereLambdaIncd))
                            {
                                // Add a (Segment, ModelOption) item  to Validation report
                                VMBase.Validation.AddItem(VMBase.Validation.FullNameMap[forModelExecution],
                                    SegmentOwner.Name, "ODP Model Options - Incurred",
                                    " 'Exponential Decay Factor' must contain values between 0 and 1 when 'Extrapolate Tail Factor' is selected",
                                    this);
                            }

                            passed = false;
                        }
                    }
                    break;
                case eDataObjectType.Mack_Diagnostics_TailFactorTable:
                    Func<DataValidation.ModelExecutionTypes, bool> whereLambdaMack = model => model == DataValidation.ModelExecutionTypes.MackBootstrap_TimeHorizon || model == DataValidation.ModelExecutionTypes.MackBootstrap_Ultimate;
                    var mackTailFactorOptions = (TailFactor)SegmentOwner.FindObjectFromExportID(eDataObjectType.Mack_TailFactorOptions);
                    // Same rule again, for the Mack bootstrap model types.
                    if (ForServiceType.Any(whereLambdaMack) && mackTailFactorOptions.EnableExtrapTail)
                    {
                        if (!(ColData9 > 0.0 && ColData9 < 1.0))
                        {
                            foreach (var forModelExecution in ForServiceType.Where(whereLambdaMack))
                            {
                                // Add a (Segment, ModelOption) item  to Validation report
                                VMBase.Validation.AddItem(VMBase.Validation.FullNameMap[forModelExecution], SegmentOwner.Name, "Mack Model Options", " 'Exponential Decay Factor' must contain values between 0 and 1 when 'Extrapolate Tail Factor' is selected", this);
                            }

                            passed = false;
                        }
                    }
                    break;
            }

            return passed;
        }


        public override string[] GetSubObjectIDs()
        {
            // Returns the table's own array reference.
            return SubObjectIDs;
        }

        /// <summary>
        ///     DoubleOrBlank - empty string is NaN
        /// </summary>
        /// <param name="Value"></param>
        /// <returns></returns>
        object DoubleOrBlank(double Value)
        {
            // Gives a blank cell for NaN so a spreadsheet shows it as empty rather than as a
            // number.
            if (Double.IsNaN(Value))
                return "";
            else
                return Value;
        }

        /// <summary>
        ///     Return object get known
        /// </summary>
        /// <returns></returns>
        public override object[,] GetObjectData()
        {
            // Values are read through the getters, so caps show blank while caps are off and the
            // deviation shows 0 while the distribution is off.
            object[,] rval = new object[1, 9];              // 9 new values - no header, all numbers

            rval[0, 0] = Double.IsNaN(ColData1) ? "" : (object)ColData1;
            rval[0, 1] = Double.IsNaN(ColData2) ? "" : (object)ColData2;
            rval[0, 2] = Double.IsNaN(ColData3) ? "" : (object)ColData3;
            rval[0, 3] = Double.IsNaN(ColData4) ? "" : (object)ColData4;
            rval[0, 4] = Double.IsNaN(ColData5) ? "" : (object)ColData5;
            rval[0, 5] = Double.IsNaN(ColData6) ? "" : (object)ColData6;
            rval[0, 6] = Double.IsNaN(ColData7) ? "" : (object)ColData7;
            rval[0, 7] = Double.IsNaN(ColData8) ? "" : (object)ColData8;
            rval[0, 8] = Double.IsNaN(ColData9) ? "" : (object)ColData9;

            return rval;
        }

        public override bool SetObjectData(object[,] Values)
        {
            // Length counts every element, so any array with nine cells passes this test. The
            // reads below use indices [1,1] through [1,9], which expects a one-based array.
            if (Values.Length == 9)
            {
                // Cells that cannot be read become NaN, and each value then goes through its
                // setter's validation.
                ColData1 = Values[1, 1].ToDoubleWithDefault(Double.NaN);
                ColData2 = Values[1, 2].ToDoubleWithDefault(Double.NaN);
                ColData3 = Values[1, 3].ToDoubleWithDefault(Double.NaN);
                ColData4 = Values[1, 4].ToDoubleWithDefault(Double.NaN);
                ColData5 = Values[1, 5].ToDoubleWithDefault(Double.NaN);
                ColData6 = Values[1, 6].ToDoubleWithDefault(Double.NaN);
                ColData7 = Values[1, 7].ToDoubleWithDefault(Double.NaN);
                ColData8 = Values[1, 8].ToDoubleWithDefault(Double.NaN);
                ColData9 = Values[1, 9].ToDoubleWithDefault(Double.NaN);

                return true;
            }
            else
            {
                ErrorHandler.Report("TailFactorTable - invalid size matrix passed in, must by 1 row with 9 columns");
                return false;
            }
        }

        /// <summary>
        ///     Support the ability to get object matrix values given the valid ID, anything not
        ///     a valid ID returns an error
        /// </summary>
        /// <param name="SubObjectID">cell#DevelopmentType</param>
        public override object[,] GetSubObjectValue(string SubobjectID)
        {
            // IDs match case-insensitively, and the position of the match selects the column.
            if (SubObjectIDs.Any(s => s.Equals(SubobjectID, StringComparison.OrdinalIgnoreCase) == true))
            {
                if (String.Compare(SubObjectIDs[0], SubobjectID, true) == 0)            // TailFactorMeau
                    return new object[,] { { DoubleOrBlank(ColData1) } };
                if (String.Compare(SubObjectIDs[1], SubobjectID, true) == 0)            // TailFactorStdDev
                    return new object[,] { { DoubleOrBlank(ColData2) } };
                if (String.Compare(SubObjectIDs[2], SubobjectID, true) == 0)            // SuggestedStDevResampling
                    return new object[,] { { DoubleOrBlank(ColData3) } };
                if (String.Compare(SubObjectIDs[3], SubobjectID, true) == 0)            // SuggestedStDevMurphy
                    return new object[,] { { DoubleOrBlank(ColData4) } };
                if (String.Compare(SubObjectIDs[4], SubobjectID, true) == 0)            // TailFactorClipMin
                    return new object[,] { { DoubleOrBlank(ColData5) } };
                if (String.Compare(SubObjectIDs[5], SubobjectID, true) == 0)            // TailFactorClipMax
                    return new object[,] { { DoubleOrBlank(ColData6) } };
                if (String.Compare(SubObjectIDs[6], SubobjectID, true) == 0)            // TailFactorPercentileLower
                    return new object[,] { { DoubleOrBlank(ColData7) } };
                if (String.Compare(SubObjectIDs[7], SubobjectID, true) == 0)            // TailFactorPercentileUpper
                    return new object[,] { { DoubleOrBlank(ColData8) } };
                if (String.Compare(SubObjectIDs[8], SubobjectID, true) == 0)            // TailFactorDecayFactor
                    return new object[,] { { DoubleOrBlank(ColData9) } };
            }
            else
            {
                // Unknown IDs are reported with the full list of valid IDs, and the method returns
                // null.
                string FullMsg = Title + " - GetSubObjectValue - API call was given the value '" + SubobjectID + "' but should be an item from the list:";
                foreach (string value in SubObjectIDs)
                    FullMsg += " " + value;

                ErrorHandler.Report(FullMsg);
            }

            return null;                                            // No issues or error
        }

        /// <summary>
        ///     Set an object matrix value given a valid ID, return False if has error...
        /// </summary>
        /// <param name="SubObjectID">cell#DevelopmentType</param>
        public override bool SetSubObjectValue(string SubobjectID, object[,] Values)
        {
            // Matching is case-insensitive anyway; lowercasing only changes how the ID appears in
            // the error text.
            SubobjectID = SubobjectID.ToLower();

            if (SubObjectIDs.Any(s => s.Equals(SubobjectID, StringComparison.OrdinalIgnoreCase)))
            {
                double InValue = Convert.ToDouble(Values.N_ToZeroBasedMatrix().N_ToScalar());
                // Assignments go through the setters, so a value they reject is dropped with a
                // message box while the method still returns true.
                if (String.Compare(SubObjectIDs[0], SubobjectID, true) == 0)            // TailFactorMeau
                    ColData1 = InValue;
                else if (String.Compare(SubObjectIDs[1], SubobjectID, true) == 0)       // TailFactorStdDev
                    ColData2 = InValue;
                else if (String.Compare(SubObjectIDs[2], SubobjectID, true) == 0)       // SuggestedStDevResampling
                    ColData3 = InValue;
                else if (String.Compare(SubObjectIDs[3], SubobjectID, true) == 0)       // SuggestedStDevMurphy
                    ColData4 = InValue;
                else if (String.Compare(SubObjectIDs[4], SubobjectID, true) == 0)       // TailFactorClipMin
                    ColData5 = InValue;
                else if (String.Compare(SubObjectIDs[5], SubobjectID, true) == 0)       // TailFactorClipMax
                    ColData6 = InValue;
                else if (String.Compare(SubObjectIDs[6], SubobjectID, true) == 0)       // TailFactorPercentileLower
                    ColData7 = InValue;
                else if (String.Compare(SubObjectIDs[7], SubobjectID, true) == 0)       // TailFactorPercentileUpper
                    ColData8 = InValue;
                else if (String.Compare(SubObjectIDs[8], SubobjectID, true) == 0)       // TailFactorDecayFactor
                    ColData9 = InValue;
            }
            else
            {
                string FullMsg = Title + " - SetSubObjectValue - API call was given the value '" + SubobjectID + "' but should be an item from the list:";
                foreach (string s in SubObjectIDs)
                    FullMsg += " " + s;

                ErrorHandler.Report(FullMsg);
                return false;
            }

            // True only means the ID matched, not that the value was stored.
            return true;
        }
        #endregion Interface
    }
}
