/*
 * Holds the per-exposure inputs and results for a Bornhuetter-Ferguson model table in the paid or
 * incurred variant: a priori loss ratios with their coefficients of variation, Mack suggested
 * values, and lower and upper percentiles. The percentiles are computed from the ratios, CVs,
 * interval bounds and the ratio distribution of the segment's BF model options, during ReCalculate
 * or UpdateSource. The paid table also copies its inputs onto the incurred table and recomputes
 * it. The same vectors are written to and read from Matlab key/value dictionaries, project KVPs,
 * the serializer and six-column grid matrices, and each exposure is one row in every vector.
 * FormatData relabels the grid headers and sets number formats from the project's model name and
 * the BF exposure base.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    using SyvaLio;
    using static Belnevan.Client.BIL.BusinessLogic.CalculationCore;
    using Belnevan.Client.Common;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Linq.Expressions;
    using Solrotec.LossReserving.UI.Common;
    using Solrotec.LossReserving.UI.Infrastructure;

    /// <summary>
    /// Stores input information about BF Inputs
    /// </summary>
    public class BFInputTable : Table, ISupportDynamicFormatting
    {
        /// <summary>
        /// Set on the first ReCalculate that finds it, then kept. The paid or incurred tail factors
        /// table is looked up to match this table's export ID, and ReCalculate calls its
        /// ReCalculate.
        /// </summary>
        private TailFactorsTable TailFactorsTableInstance;
        /// <summary>
        /// Set by ReCalculate and kept after that. UpdatePercentileLower and UpdatePercentileHigher
        /// read its ratio distribution. If either runs before this is found, the dereference
        /// throws, and their catch fills the percentiles with NaN.
        /// </summary>
        private BFModelOptions BFModelOptionsInstance;
        /// <summary>
        /// The six sub-object IDs are all lowercase, and their index order is the same as the six
        /// grid columns of GetObjectData. GetSubObjectValue and SetSubObjectValue choose the vector
        /// by matching an ID against these indexes.
        /// </summary>
        private string[] SubObjectIDs = new string[] { "a priori loss ratio", "a priori cov", "paid loss mack suggested loss ratio", "paid loss mack suggested cov", "lower percentile", "upper percentile" };
        private string _lossType = string.Empty;
        private string _lossTypeTotal = string.Empty;

        #region Dependent Properties

        /// <summary>
        /// Gets or sets the table ColumnHeaders
        /// </summary>
        public string[] ColumnHeaders { get; set; }

        /// <summary>
        /// The vector of apriori loss ratios per exposure
        /// Stored as numeric
        /// </summary>
        private double[] _aPrioriLossRatios;

        /// <summary>
        /// Gets or sets the vector of apriori loss ratios per exposure
        /// </summary>
        public double[] aPrioriLossRatios
        {
            get
            {
                return _aPrioriLossRatios;
            }

            set
            {
                // Stores the caller's array reference as it is, so the caller and this table share
                // one array afterwards. Assigning here does not set NeedsCalculating or recompute
                // the percentiles.
                _aPrioriLossRatios = value;
            }
        }

        /// <summary>
        /// The vector of apriori aPrioriLossRatios CV's per exposure
        /// </summary>
        private double[] _CV;

        /// <summary>
        /// Gets or sets the vector of apriori aPrioriLossRatios CV's per exposure
        /// </summary>
        public double[] CV
        {
            get
            {
                return _CV;
            }

            set
            {
                // Like aPrioriLossRatios, this keeps the caller's array reference and does not
                // mark the table for recalculation.
                _CV = value;
            }
        }

        /// <summary>
        /// The Lower Boundry for enabling the posterior ratios distribution
        /// </summary>
        private double _EnableRatioDist_Lower;

        /// <summary>
        /// Gets or sets the Lower Boundry for enabling the posterior ratios distribution
        /// </summary>
        [Range(0.001, 0.999, ErrorMessage = "Enter a value between 0.001 and .999")]
        [Required(ErrorMessage = "A value between 0.001 and .999 is required")]
        public double EnableRatioDist_Lower
        {
            get
            {
                return _EnableRatioDist_Lower;
            }

            set
            {
                // The Range and Required attributes are only read by whatever validates data
                // annotations; this setter stores any value. ValidateData separately requires both
                // bounds to lie strictly between 0 and 1.
                _EnableRatioDist_Lower = value; 
            }
        }

        /// <summary>
        /// The Upper Boundry for enabling the posterior ratios distribution
        /// </summary>
        private double _EnableRatioDist_Upper;

        /// <summary>
        /// Gets or sets the Upper Boundry for enabling the posterior ratios distribution
        /// </summary>
        public double EnableRatioDist_Upper
        {
            get
            {
                return _EnableRatioDist_Upper;
            }

            set
            {
                // This bound has no data-annotation attributes, so ValidateData alone checks its
                // range.
                _EnableRatioDist_Upper = value; 
            }
        }

        /// <summary>
        /// Stores the lower bound of the 95% confidence interval for expected loss.
        /// </summary>
        public double[] PERCENTILE_LOWER { get; set; }

        /// <summary>
        /// Stores the upper bound of the 95% confidence interval for expected loss.
        /// </summary>
        public double[] PERCENTILE_UPPER { get; set; }

        /// <summary>
        /// Stores the Mack expected loss ratio that is computed with the ODP model.
        /// </summary>
        public double[] MackLR { get; set; }

        /// <summary>
        /// Stores the Mack expected loss CV that is computed with the ODP model.
        /// </summary>
        public double[] MackCV { get; set; }

        #endregion Dependent Properties

        /// <summary>
        /// Initializes a new instance of the BFInputTable class.
        /// </summary>
        public BFInputTable() :
            base()
        {
            // This is needed for base class cloning
        }

        /// <summary>
        /// Initializes a new instance of the BFInputTable class.
        /// </summary>
        /// <param name="initAction"></param>
        public BFInputTable(Segment theMyLOB, Action<Table> initAction) :
            base(theMyLOB, initAction)
        {
            // Defaults are set before CalculationsON is switched on. This way the default vectors
            // are already sized by the number of exposure periods when calculations begin.
            SetToDefaultValues();
            CalculationsON = true;
        }

        private void UpdatePercentileLower()
        {
            try
            {
                // The percentile processor takes the full ratio and CV vectors, both interval
                // bounds and the distribution chosen in the BF model options. It returns one value
                // per exposure for the requested side of the interval.
                PERCENTILE_LOWER = ObjectManager.ProjectStructure.LiveCalculations.
                    DistPercentileProcessor(PercentilType.LOWER, _aPrioriLossRatios, _CV, EnableRatioDist_Lower, EnableRatioDist_Upper, BFModelOptionsInstance.GetRatioDist());
                // Resync runs before OnPropertyChanged, so the new vector is already pushed
                // through by the time listeners are notified. On failure neither call happens.
                Resync(() => PERCENTILE_LOWER);
                OnPropertyChanged(() => PERCENTILE_LOWER);
            }
            catch (Exception e)
            {
                // Any failure, such as invalid inputs or model options that are not yet found,
                // leaves one NaN per exposure period and logs the exception instead of throwing.
                PERCENTILE_LOWER = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, ObjectManager.ProjectStructure.NumExpPeriods);
                ErrorHandler.Log(e.ToString(), "UpdatePercentileLower");
            }
        }

        private void UpdatePercentileHigher()
        {
            try
            {
                // The upper side mirrors UpdatePercentileLower, with the same inputs and only the
                // percentile type changed.
                PERCENTILE_UPPER = ObjectManager.ProjectStructure.LiveCalculations.
                    DistPercentileProcessor(PercentilType.UPPER, _aPrioriLossRatios, _CV, EnableRatioDist_Lower, EnableRatioDist_Upper, BFModelOptionsInstance.GetRatioDist());
                Resync(() => PERCENTILE_UPPER);
                OnPropertyChanged(() => PERCENTILE_UPPER);
            }
            catch (Exception e)
            {
                // Like the lower side, this fills NaN sized by the project's exposure period count
                // rather than by the current vector lengths.
                PERCENTILE_UPPER = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, ObjectManager.ProjectStructure.NumExpPeriods);
                ErrorHandler.Log(e.ToString(), "UpdatePercentileHigher");
            }
        }

        /// <summary>
        /// Updates the percentile results of this table and, for the paid table, of the incurred table
        /// </summary>
        public void UpdateSource()
        {
            // Both percentile sides are always recomputed first, whatever the table's variant.
            UpdatePercentileLower();
            UpdatePercentileHigher();

            // If we are the paid BF model then update incurred as well
            switch (GetObjectExportID())
            {
                // Only the paid variant propagates. The incurred table's export ID falls into the
                // default branch, so the nested UpdateSource call below does not propagate again.
                case eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Paid:
                    var IncurredObject = SegmentOwner.FindObjectFromExportID(eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Incd) as BFInputTable;
                    if (IncurredObject != null)
                    {
                        // Array references are assigned and not copied, so after this the paid and
                        // incurred tables share the same ratio and CV arrays. Later element edits
                        // in one show up in the other. The two bounds are plain doubles and are
                        // copied.
                        IncurredObject.aPrioriLossRatios = this.aPrioriLossRatios;
                        IncurredObject.CV = this.CV;
                        IncurredObject.EnableRatioDist_Lower = this.EnableRatioDist_Lower;
                        IncurredObject.EnableRatioDist_Upper = this.EnableRatioDist_Upper;
                        // Recomputes the incurred percentiles from the inputs just copied. It does
                        // not touch the incurred table's Mack values.
                        IncurredObject.UpdateSource();
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// The variables Export ID
        /// </summary>
        protected override eDataObjectType _ExportID
        {
            get
            {
                // The export ID follows the table type extension: Paid maps to the paid BF options
                // ID and Incd to the incurred one. UpdateSource, ReCalculate, ValidateData and the
                // error text all branch on this value.
                if (this.GetTableTypeExEnum() == TableExtension.eMethodTableTypesEx.Paid)
                {
                    return eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Paid;
                }
                else if (this.GetTableTypeExEnum() == TableExtension.eMethodTableTypesEx.Incd)
                {
                    return eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Incd;
                }
                else
                {
                    // For any other table type, GetObjectExportID matches neither BF ID.
                    // ValidateData then checks nothing, and ReCalculate looks for the incurred
                    // tail factors.
                    return eDataObjectType.Not_Set;
                }
            }
        }

        /// <summary>
        /// Sets the object back to default values
        /// </summary>
        public override void SetToDefaultValues()
        {
            // Do the base call
            base.SetToDefaultValues();

            // And do the default settings for the gui
            this.ColumnHeaders = new string[6]
            {
                "a priori Loss\nRatio",
                "Coefficient of\nVariation",
                "Mack Suggested\nLoss Ratio",
                "Mack Suggested\nCoV",
                "Percentile 2.5%",
                "Percentile 97.5%"
            };

            // Default percentile interval
            _EnableRatioDist_Lower = 0.025;
            // The default 0.025 and 0.975 bounds give a central 95% interval, matching the
            // "Percentile 2.5%" and "Percentile 97.5%" headers above.
            _EnableRatioDist_Upper = 0.975;

            // Without a project structure the vectors cannot be sized, so they keep whatever they
            // held before. On an object built by the parameterless constructor they stay null.
            if (ObjectManager.ProjectStructure != null)
            {
                // Size columns with the number of exposures
                _aPrioriLossRatios = NovusTypeConversions.VectorSetToDefaultValues<double>(
                    double.NaN, this.ObjectManager.ProjectStructure.NumExpPeriods);
                _CV = NovusTypeConversions.VectorSetToDefaultValues<double>(
                    double.NaN, this.ObjectManager.ProjectStructure.NumExpPeriods);
                // Clears the computed outputs as well, so a reset never leaves Mack or percentile
                // values that belong to older inputs.
                ResetReadOnlys();
            }
        }

        /// <summary>
        /// Sets read only fields to default values
        /// </summary>
        public void ResetReadOnlys()
        {
            // Only the outputs are cleared: Mack LR and CV and both percentiles. Each becomes NaN,
            // one entry per exposure period, while the a priori inputs and bounds stay as they
            // are.
            if (ObjectManager.ProjectStructure != null)
            {
                // This sets the Mack LR/CV and the percentile intervals to be empty
                MackLR = NovusTypeConversions.VectorSetToDefaultValues<double>(
                    double.NaN, this.ObjectManager.ProjectStructure.NumExpPeriods);
                MackCV = NovusTypeConversions.VectorSetToDefaultValues<double>(
                    double.NaN, this.ObjectManager.ProjectStructure.NumExpPeriods);
                PERCENTILE_LOWER = NovusTypeConversions.VectorSetToDefaultValues<double>(
                    double.NaN, this.ObjectManager.ProjectStructure.NumExpPeriods);
                PERCENTILE_UPPER = NovusTypeConversions.VectorSetToDefaultValues<double>(
                    double.NaN, this.ObjectManager.ProjectStructure.NumExpPeriods);
            }
        }

        /// <summary>
        /// Adds assumption details to an input table
        /// </summary>
        /// <param name="KVPInfo"></param>
        /// <param name="SegmentIndex"></param>
        /// <returns></returns>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Each key is the segment prefix from CreateLOBPrefix plus a mapped name, so several
            // segments can write into one dictionary without collisions. AddOrUpdate overwrites
            // any earlier value for the same key.
            string ItemOut = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("Method", "BF_aPrioriLossRatios", false, true, true));
            string ValueOut = CalsavexMatlabFormatConversions.N_ToColumnVectorString<double>(_aPrioriLossRatios);
            KVPInfo.AddOrUpdate(ItemOut, ValueOut);
            // The same a priori column string is also written under a second, fixed key. That key
            // is not passed through GetMapName.
            ItemOut = (Utilities.CreateLOBPrefix(SegmentIndex) + "MurphyaPrioriLossRatios");
            KVPInfo.AddOrUpdate(ItemOut, ValueOut);

            ItemOut = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("Method", "BF_CV", false, false, true));
            ValueOut = CalsavexMatlabFormatConversions.N_ToColumnVectorString<double>(_CV);
            KVPInfo.AddOrUpdate(ItemOut, ValueOut);

            ItemOut = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "MackLR", true, true, true));
            // Inputs go out as column vector strings, while the Mack values and percentiles go out
            // as row vector strings.
            ValueOut = CalsavexMatlabFormatConversions.N_ToRowVectorString<double>(MackLR);
            KVPInfo.AddOrUpdate(ItemOut, ValueOut);

            ItemOut = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "MackCV", true, true, true));
            ValueOut = CalsavexMatlabFormatConversions.N_ToRowVectorString<double>(MackCV);
            KVPInfo.AddOrUpdate(ItemOut, ValueOut);

            ItemOut = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("Method", "BF_EnableRatioDist_Lower", false, true, true));
            // The interval bounds are written as scalar strings. Note that the upper bound's
            // GetMapName call passes true as its first flag, where the lower bound's passes false.
            ValueOut = CalsavexMatlabFormatConversions.N_ToScalarString<double>(_EnableRatioDist_Lower);
            KVPInfo.AddOrUpdate(ItemOut, ValueOut);

            ItemOut = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("Method", "BF_EnableRatioDist_Upper", true, true, true));
            ValueOut = CalsavexMatlabFormatConversions.N_ToScalarString<double>(_EnableRatioDist_Upper);
            KVPInfo.AddOrUpdate(ItemOut, ValueOut);

            ItemOut = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "_PERCENTILE_LOWER", true, true, true));
            ValueOut = CalsavexMatlabFormatConversions.N_ToRowVectorString<double>(PERCENTILE_LOWER);
            KVPInfo.AddOrUpdate(ItemOut, ValueOut);

            ItemOut = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "_PERCENTILE_UPPER", true, true, true));
            ValueOut = CalsavexMatlabFormatConversions.N_ToRowVectorString<double>(PERCENTILE_UPPER);
            KVPInfo.AddOrUpdate(ItemOut, ValueOut);

            // The base class adds its own entries after these, and its result is what this method
            // returns.
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Loads matlab results to assumption object
        /// </summary>
        /// <param name="KVPInfo"></param>
        /// <param name="SegmentIndex"></param>
        /// <returns></returns>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Of everything exchanged with Matlab, only Mack LR and Mack CV are read back from the
            // results, and they are parsed as column vectors.
            string ItemIn = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "MackLR", true, true, true);

            if (KVPInfo.ContainsKey(ItemIn))
            {
                string VectorString = KVPInfo[ItemIn];
                // When a key is absent, the previous Mack vector is kept rather than cleared.
                MackLR = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(VectorString);
            }

            ItemIn = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "MackCV", true, true, true);

            if (KVPInfo.ContainsKey(ItemIn))
            {
                string VectorString = KVPInfo[ItemIn];
                MackCV = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(VectorString);
            }

            // The percentiles are not loaded from the results; UpdatePercentileLower and
            // UpdatePercentileHigher compute them locally.
            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Resizes this object
        /// </summary>
        /// <param name="NumberExposures"></param>
        /// <param name="NumberDevelopmentPeriods"></param>
        /// <param name="NumberSegments"></param>
        /// <param name="rowOffset"></param>
        /// <returns></returns>
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // The table is marked dirty so that the next ReCalculate recomputes the percentiles
            // for the new exposure count.
            NeedsCalculating = true;
            _aPrioriLossRatios = _aPrioriLossRatios.N_ReDim(NumberExposures, double.NaN, rowOffset);
            _CV = _CV.N_ReDim(NumberExposures, double.NaN, rowOffset);
            MackLR = MackLR.N_ReDim(NumberExposures, double.NaN, rowOffset);
            MackCV = MackCV.N_ReDim(NumberExposures, double.NaN, rowOffset);
            // Rows added to the percentile vectors are filled with 0, while the other four vectors
            // fill new rows with NaN. The rowOffset is passed to N_ReDim unchanged for every
            // vector.
            PERCENTILE_LOWER = PERCENTILE_LOWER.N_ReDim(NumberExposures, 0, rowOffset);
            PERCENTILE_UPPER = PERCENTILE_UPPER.N_ReDim(NumberExposures, 0, rowOffset);
            // The base resize runs after all six vectors have been redimensioned, and its result
            // is returned.
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        /// <summary>
        /// Determines if we need to calculate, if so, it calculated teh LDF results for the live processor
        /// </summary>
        /// <param name="OverrideDirtyFlag"></param>
        /// <returns></returns>
        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            try
            {
                if (NeedsCalculating || OverrideDirtyFlag)
                {
                    // The dirty flag is cleared before any work starts. If a step below throws,
                    // the flag stays false, so the next call without the override does not retry.
                    if (ObjectManager.ProjectStructure != null)
                    {
                        // Clear calc dirty flag
                        NeedsCalculating = false;

                        // Find the assumption if it isnot already stored
                        // No need to store it since if teh assumptions are changed, this object is recreated
                        if (BFModelOptionsInstance == null)
                        {
                            // The BF model options object is looked up by segment owner ID and the
                            // BF_ModelOptions export ID, and the lookup only happens while the
                            // field is still null.
                            BFModelOptionsInstance = ObjectManager.FindObjectFromExportID(this.SegmentOwnerID, eDataObjectType.BF_ModelOptions.ToString(), "") as BFModelOptions;
                        }

                        if (BFModelOptionsInstance == null)
                        {
                            // Returning here skips base.ReCalculate and tells the caller the
                            // calculation did not run. The dirty flag has already been cleared by
                            // then.
                            return false;
                        }

                        // Update percentile results
                        UpdatePercentileLower();
                        // Both percentile sides are recomputed before Invalidate, so the redraw
                        // shows the new values.
                        UpdatePercentileHigher();

                        // Invalidate is called even when a percentile update has failed and fallen
                        // back to NaN.
                        this.Invalidate();

                        // Calculate the LDF
                        if (TailFactorsTableInstance == null)
                        {
                            // Find back the LDF table if not already stored
                            if (this.GetObjectExportID() == eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Paid)
                            {
                                // The paid table pairs with the paid tail factors. Every other
                                // export ID, including Not_Set, pairs with the incurred tail
                                // factors.
                                TailFactorsTableInstance = ObjectManager.FindObjectFromExportID(this.SegmentOwnerID, eDataObjectType.ODP_Bootstrap_Paid_Loss_Tail_Factors.ToString(), "") as TailFactorsTable;
                            }
                            else
                            {
                                TailFactorsTableInstance = ObjectManager.FindObjectFromExportID(this.SegmentOwnerID, eDataObjectType.ODP_Bootstrap_Incd_Loss_Tail_Factors.ToString(), "") as TailFactorsTable;
                            }
                        }
                        
                        // Passing false lets the tail factors table recalculate only if it is
                        // itself marked dirty.
                        if (TailFactorsTableInstance != null)
                        {
                            // Make sure the LDF are clean yet, if they are dirty then a CalculateAll must already be pending DIRTY LOSSES
                            TailFactorsTableInstance.ReCalculate(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message names "BF Incurred" only for the incurred export ID; every other ID
                // is reported as "BF Paid". The user sees a report, and the full exception goes to
                // the log.
                string tableName = this.GetObjectExportID() == eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Incd
                    ? "BF Incurred"
                    : "BF Paid";
                string DistType = BFModelOptionsInstance.PaidBF_RatioDist.ToString();
                ErrorHandler.Report($"Calculation of {tableName} inputs table could not be completed for the distribution '{DistType}' " +
                    $"because of invalid inputs in the {tableName} inputs table");
                ErrorHandler.Log("Failed to calculate " + tableName + " inputs - " + ex.ToString(), "ReCalculate");
            }

            // The base recalculation runs after a successful pass, a skipped pass or a caught
            // failure alike. Only the missing-options path returns earlier.
            return base.ReCalculate(OverrideDirtyFlag);
        }

        /// <summary>
        /// Removes assumption details
        /// </summary>
        /// <param name="includeAssumptions"></param>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // With assumptions included, both inputs and outputs return to their defaults.
            // Otherwise only the computed Mack and percentile vectors are emptied, and the user's
            // a priori inputs stay.
            if (includeAssumptions)
            {
                SetToDefaultValues();
            }
            else
            {
                ResetReadOnlys();
            }
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        /// <summary>
        /// Sets assumption details from KVPs
        /// </summary>
        /// <param name="KVPInfo"></param>
        /// <param name="SegmentIndex"></param>
        /// <returns></returns>
        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Every lookup uses the same prefix and mapped names as AddToMatlabInput. A missing
            // key becomes an empty string, which is passed to the vector parser as it is.
            string ItemIn = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("Method", "BF_aPrioriLossRatios", false, true, true));
            string VectorIn = KVPInfo.ContainsKey(ItemIn) ? KVPInfo[ItemIn] : string.Empty;
            _aPrioriLossRatios = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(VectorIn);

            ItemIn = (Utilities.CreateLOBPrefix(SegmentIndex) + "MurphyaPrioriLossRatios");
            VectorIn = KVPInfo.ContainsKey(ItemIn) ? KVPInfo[ItemIn] : string.Empty;
            _aPrioriLossRatios = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(VectorIn);

            ItemIn = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("Method", "BF_CV", false, false, true));
            VectorIn = KVPInfo.ContainsKey(ItemIn) ? KVPInfo[ItemIn] : string.Empty;
            _CV = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(VectorIn);

            ItemIn = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "MackLR", true, true, true));
            VectorIn = KVPInfo.ContainsKey(ItemIn) ? KVPInfo[ItemIn] : string.Empty;
            MackLR = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(VectorIn);

            ItemIn = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "MackCV", true, true, true));
            VectorIn = KVPInfo.ContainsKey(ItemIn) ? KVPInfo[ItemIn] : string.Empty;
            MackCV = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(VectorIn);

            ItemIn = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("Method", "BF_EnableRatioDist_Lower", false, true, true));
            string DblStringIn = KVPInfo.ContainsKey(ItemIn) ? KVPInfo[ItemIn] : string.Empty;
            // When the key is missing or empty, the bounds fall back to 0.001 and 0.999, the
            // limits of the lower bound's Range attribute. These are not the 0.025 and 0.975
            // defaults of SetToDefaultValues.
            _EnableRatioDist_Lower = !string.IsNullOrEmpty(DblStringIn) ? NovusTypeConversions.N_ToDouble(DblStringIn) : 0.001;

            ItemIn = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("Method", "BF_EnableRatioDist_Upper", true, true, true));
            DblStringIn = KVPInfo.ContainsKey(ItemIn) ? KVPInfo[ItemIn] : string.Empty;
            _EnableRatioDist_Upper = !string.IsNullOrEmpty(DblStringIn) ? NovusTypeConversions.N_ToDouble(DblStringIn) : 0.999;

            ItemIn = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "_PERCENTILE_LOWER", true, true, true));
            VectorIn = KVPInfo.ContainsKey(ItemIn) ? KVPInfo[ItemIn] : string.Empty;
            // The percentiles are parsed as row vectors here, matching how AddToMatlabInput writes
            // them, while the inputs and Mack values are parsed as column vectors.
            PERCENTILE_LOWER = CalsavexMatlabFormatConversions.N_FromRowVectorString<double>(VectorIn);

            ItemIn = (Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "_PERCENTILE_UPPER", true, true, true));
            VectorIn = KVPInfo.ContainsKey(ItemIn) ? KVPInfo[ItemIn] : string.Empty;
            PERCENTILE_UPPER = CalsavexMatlabFormatConversions.N_FromRowVectorString<double>(VectorIn);

            return base.LoadFromProjectKVPs(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Serializes this object
        /// </summary>
        /// <param name="serializer"></param>
        /// <param name="isLoading"></param>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // The serializer stores eight values under these names. The percentile names here have
            // no leading underscore, unlike the mapped names used for the Matlab and project keys.
            serializer.Serialize( () => _aPrioriLossRatios, "BF_aPrioriLossRatios");
            serializer.Serialize(() => _CV, "BF_CV");
            serializer.Serialize(() => MackLR, "MackLR");
            serializer.Serialize(() => MackCV, "MackCV");
            serializer.Serialize(() =>_EnableRatioDist_Lower, "BF_EnableRatioDist_Lower");
            serializer.Serialize(() => _EnableRatioDist_Upper, "BF_EnableRatioDist_Upper");
            // Renaming any of these strings changes the stored name, so previously saved data
            // would no longer be matched by that name.
            serializer.Serialize(() => PERCENTILE_LOWER, "PERCENTILE_LOWER");
            serializer.Serialize(() => PERCENTILE_UPPER, "PERCENTILE_UPPER");
        }

        /// <summary>
        /// Validates data within this table
        /// </summary>
        /// <param name="ForClass"></param>
        /// <param name="ForServiceType"></param>
        /// <returns></returns>
        public override bool ValidateData(DataValidation.ModelClass ForClass = DataValidation.ModelClass.All, params DataValidation.ModelExecutionTypes[] ForServiceType)
        {
            bool validationResult = true;
            // A hetero or None run, or a null service type list, returns true before any check.
            // The Contains calls below would fail on a null list.
            if (ForServiceType == null || ForClass == DataValidation.ModelClass.None ||
                ForClass == DataValidation.ModelClass.Hetero)
            {
                // A hetero run doesn't have a value for ModelExecutionTypes so
                // the following is always null and then always throws an NRE
                // For hetero performing validation on backend since GUI table can not be rendered by controller web api.
                return validationResult;
            }
            // The paid checks run only when the run includes Paid_ODP_BF and this is the paid
            // table, so an incurred table is never judged by paid rules.
            if (ForServiceType.Contains(DataValidation.ModelExecutionTypes.Paid_ODP_BF) && (GetObjectExportID() == eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Paid))
            {
                #region Paid

                var CumPaidLossTriangle = (Triangle) (SegmentOwner.FindObjectFromExportID(eDataObjectType.Paid_Loss_Cumulative));
                // One flag per triangle row, true where that row's data part holds at least one
                // non-NaN cell. An a priori value is only required on such rows.
                var rowHasDataCumPaidLossTriangle =CumPaidLossTriangle.AnyRowsWhereDataPart(cell => !double.IsNaN(cell));

                // The row check only runs when the triangle has as many rows as there are ratios.
                // For example, with 10 triangle rows and 9 ratios the check is skipped and nothing
                // is reported.
                if (rowHasDataCumPaidLossTriangle.Length == _aPrioriLossRatios.Length && (Enumerable.Range(0, rowHasDataCumPaidLossTriangle.Length).Any(i => rowHasDataCumPaidLossTriangle[i] && !_aPrioriLossRatios[i].ValidateByCriteria(0, double.NaN, double.NaN, double.NaN))))
                {
                    Validation.AddItem(Validation.FullNameMap[DataValidation.ModelExecutionTypes.Paid_ODP_BF], SegmentOwner.Name, "ODP Model Options - Bornhuetter-Ferguson - Paid", " Values in 'a priori' column should all be greater than zero where there are entries in corresponding rows in 'Cumulative Paid Loss' triangle", this);
                    validationResult = false;
                }

                // The CV check passes its zero as the second criterion argument, where the ratio
                // check passes it as the first. The two messages describe these as at least zero
                // and greater than zero.
                if (rowHasDataCumPaidLossTriangle.Length == _CV.Length && (Enumerable.Range(0, rowHasDataCumPaidLossTriangle.Length).Any(i => rowHasDataCumPaidLossTriangle[i] && !_CV[i].ValidateByCriteria(double.NaN, 0, double.NaN, double.NaN))))
                {
                    Validation.AddItem(Validation.FullNameMap[DataValidation.ModelExecutionTypes.Paid_ODP_BF], SegmentOwner.Name, "ODP Model Options - Bornhuetter-Ferguson - Paid", " Values in 'a priori CoV' column should all be greater than OR equal to zero where there are entries in corresponding rows in 'Cumulative Paid Loss' triangle", this);
                    validationResult = false;
                }

                // Each bound must lie strictly inside (0, 1). The lower bound is not required to
                // be below the upper one.
                if ((_EnableRatioDist_Lower <= 0) || (_EnableRatioDist_Lower >= 1) || (_EnableRatioDist_Upper <= 0) || (_EnableRatioDist_Upper >= 1))
                {
                    Validation.AddItem(Validation.FullNameMap[DataValidation.ModelExecutionTypes.Paid_ODP_BF], SegmentOwner.Name, "ODP Model Options - Bornhuetter-Ferguson - Paid", " Values in 'Percentile Interval' must represent an interval between 0 and 1", this);
                    validationResult = false;
                }
                #endregion Paid
            }
            else if (ForServiceType.Contains(DataValidation.ModelExecutionTypes.Incurred_ODP_BF) && (GetObjectExportID() == eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Incd))
            {
                #region Incurred

                // The incurred branch repeats the paid checks against the cumulative incurred
                // triangle and reports them under the incurred execution type.
                var CumIncdLossTriangle = (Triangle)(SegmentOwner.FindObjectFromExportID(eDataObjectType.Incd_Loss_Cumulative));
                var rowHasDataCumIncdLossTriangle = CumIncdLossTriangle.AnyRowsWhereDataPart(cell => !double.IsNaN(cell));

                if (rowHasDataCumIncdLossTriangle.Length == _aPrioriLossRatios.Length && (Enumerable.Range(0, rowHasDataCumIncdLossTriangle.Length).Any(i => rowHasDataCumIncdLossTriangle[i] && !_aPrioriLossRatios[i].ValidateByCriteria(0, double.NaN, double.NaN, double.NaN))))
                {
                    Validation.AddItem(Validation.FullNameMap[DataValidation.ModelExecutionTypes.Incurred_ODP_BF], SegmentOwner.Name, "ODP Model Options - Bornhuetter-Ferguson - Incurred", " Values in 'a priori' column should all be greater than zero where there are entries in corresponding rows in 'Cumulative Incurred Loss' triangle", this);
                    validationResult = false;
                }
                if (rowHasDataCumIncdLossTriangle.Length == _CV.Length && (Enumerable.Range(0, rowHasDataCumIncdLossTriangle.Length).Any(i => rowHasDataCumIncdLossTriangle[i] && !_CV[i].ValidateByCriteria(double.NaN, 0, double.NaN, double.NaN))))
                {
                    Validation.AddItem(Validation.FullNameMap[DataValidation.ModelExecutionTypes.Incurred_ODP_BF], SegmentOwner.Name, "ODP Model Options - Bornhuetter-Ferguson - Incurred", " Values in 'a priori CoV' column should all be greater than OR equal to zero where there are entries in corresponding rows in 'Cumulative Incurred Loss' triangle", this);
                    validationResult = false;
                }
                if ((_EnableRatioDist_Lower <= 0) || (_EnableRatioDist_Lower >= 1) || (_EnableRatioDist_Upper <= 0) || (_EnableRatioDist_Upper >= 1))
                {
                    Validation.AddItem(Validation.FullNameMap[DataValidation.ModelExecutionTypes.Incurred_ODP_BF], SegmentOwner.Name, "ODP Model Options - Bornhuetter-Ferguson - Incurred", " Values in 'Percentile Interval' must represent an interval between 0 and 1", this);
                    validationResult = false;
                }
                #endregion Incurred
            }

            // Every failed check both adds a validation item and makes the result false, so one
            // call can report up to three problems.
            return validationResult;
        }


        public override void FormatData(MappedGridDataSource dataTable)
        {
            // The base formatting runs first, then this method only overrides the headers and
            // formats of columns 1 to 6. It returns early when there is no table, no project
            // settings or no BF model options.
            base.FormatData(dataTable);
            if (dataTable == null) return;
            if (ProjectSettings == null) return;

            // Both variants read the exposure base from the paid setting PaidBF_ExposureBase,
            // including the incurred table.
            BFModelOptions BFOptions = SegmentOwner.FindObjectFromExportID(eDataObjectType.BF_ModelOptions) as BFModelOptions;
            if (BFOptions == null || dataTable == null) return;

            var horizon = this.ProjectSettings.Horizon;
            // For the "Ultimate" model, column 3 and 4 headers name the Mack suggestion. Model
            // names other than the three handled here, or exposure bases other than the three
            // cases, leave the base formatting untouched.
            if (this.ProjectSettings.ModelName == "Ultimate")
            {
                // A "Premiums" base shows ratios, so every column is formatted as a percentage.
                // For "Exposures" and "None" the amount columns use whole numbers (N0), and the
                // CoV columns stay percentages.
                switch (BFOptions.PaidBF_ExposureBase)
                {
                    case "Premiums":
                        formatCells(dataTable, 1, "a priori Loss Ratio", "P");
                        formatCells(dataTable, 2, "a priori CoV", "P");
                        formatCells(dataTable, 3, "Paid Loss Mack \nSuggested Loss Ratio", "P");
                        formatCells(dataTable, 4, "Paid Loss Mack \nSuggested CoV", "P");
                        // An empty title leaves the existing percentile header text alone and
                        // changes only the number format.
                        formatCells(dataTable, 5, "", "P");
                        formatCells(dataTable, 6, "", "P");
                        break;
                    case "Exposures":
                        formatCells(dataTable, 1, "a priori Pure Premium", "N0");
                        formatCells(dataTable, 2, "a priori CoV", "P");
                        formatCells(dataTable, 3, "Paid Loss Mack \nSuggested Pure Premium", "N0");
                        formatCells(dataTable, 4, "Paid Loss Mack \nSuggested CoV", "P");
                        formatCells(dataTable, 5, "", "N0");
                        formatCells(dataTable, 6, "", "N0");
                        break;
                    case "None":
                        formatCells(dataTable, 1, "a priori Ultimate", "N0");
                        formatCells(dataTable, 2, "a priori CoV", "P");
                        formatCells(dataTable, 3, "Paid Loss Mack \nSuggested Ultimate", "N0");
                        formatCells(dataTable, 4, "Paid Loss Mack \nSuggested CoV", "P");
                        formatCells(dataTable, 5, "", "N0");
                        formatCells(dataTable, 6, "", "N0");
                        break;
                }
            }
            else if (this.ProjectSettings.ModelName == "ODP Process" || this.ProjectSettings.ModelName == "ODP Residual")
            {
                // The ODP models label columns 3 and 4 with the project horizon. For example, with
                // Horizon 3 and a "Premiums" base, column 3 reads "Paid Loss Wüthrich & \nMerz,
                // N=3 Loss Ratio".
                switch (BFOptions.PaidBF_ExposureBase)
                {
                    case "Premiums":
                        formatCells(dataTable, 1, "a priori Loss Ratio", "P");
                        formatCells(dataTable, 2, "a priori CoV", "P");
                        formatCells(dataTable, 3, $"Paid Loss Wüthrich & \nMerz, N={horizon} Loss Ratio", "P");
                        formatCells(dataTable, 4, $"Paid Loss Wüthrich & \nMerz, N={horizon} CoV", "P");
                        formatCells(dataTable, 5, "", "P");
                        formatCells(dataTable, 6, "", "P");
                        break;
                    case "Exposures":
                        formatCells(dataTable, 1, "a priori Pure Premium", "N0");
                        formatCells(dataTable, 2, "a priori CoV", "P");
                        formatCells(dataTable, 3, $"Paid Loss Wüthrich & \nMerz, N={horizon} Pure Premium", "N0");
                        formatCells(dataTable, 4, $"Paid Loss Wüthrich & \nMerz, N={horizon} CoV", "P");
                        formatCells(dataTable, 5, "", "N0");
                        formatCells(dataTable, 6, "", "N0");
                        break;
                    case "None":
                        formatCells(dataTable, 1, "a priori Ultimate", "N0");
                        formatCells(dataTable, 2, "a priori CoV", "P");
                        formatCells(dataTable, 3, $"Paid Loss Wüthrich & \nMerz, N={horizon} Ultimate", "N0");
                        formatCells(dataTable, 4, $"Paid Loss Wüthrich & \nMerz, N={horizon} CoV", "P");
                        formatCells(dataTable, 5, "", "N0");
                        formatCells(dataTable, 6, "", "N0");
                        break;
                }
            }
           
        }



        private void formatCells(MappedGridDataSource dataTable, int col, string title, string format)
        {
            // The header is the cell at row 0 of the given column. It is replaced only when a
            // title is given and the cell exists.
            ICellAccessor headerTitle = dataTable.FindCell(0, col);
            if (!string.IsNullOrEmpty(title) && headerTitle != null)
                headerTitle.Value = title;

            // The format is applied to every part holder at that column offset whose table part is
            // a TableColumn. Part holders of other kinds are left as they are.
            dataTable.PartHolders.Where(h => h.offset.Column == col && h.TablePart is TableColumn).Select(h => h.TablePart).ToList().ForEach(t => t.Format = format);
        }

        #region ITableRedux Members

        #region Matrix Property

        /// <summary>
        /// Gets the data string for the matrix
        /// </summary>
        /// <returns></returns>
        public override object[,] GetObjectData()
        {
            // The matrix has one row per CV entry and six columns, in the order ratios, CV, Mack
            // LR, Mack CV, lower and upper percentile. This is the same order as the SubObjectIDs
            // array and SetObjectData.
            return NovusTypeConversions.MatrixFromTtoObjectMatrix(
                NovusShapeConversions.N_MultipleColToMatrix(CV.Length, new object[]
                {
                    aPrioriLossRatios,
                    CV,
                    MackLR,
                    MackCV,
                    PERCENTILE_LOWER,
                    PERCENTILE_UPPER
                }));

        }

        /// <summary>
        /// Sets the object data from a string, returns true if successful
        /// </summary>
        /// <param name="Values"></param>
        /// <returns></returns>
        public override bool SetObjectData(object[,] Values)
        {
            bool RetValue = false;
            try
            {
                // Columns 0 to 5 are read back in the order that GetObjectData writes them. Each
                // vector is replaced as soon as its column is read.
                aPrioriLossRatios = NovusShapeConversions.N_FromMatrixToMultipleCol(0, Values);
                CV = NovusShapeConversions.N_FromMatrixToMultipleCol(1, Values);
                MackLR = NovusShapeConversions.N_FromMatrixToMultipleCol(2, Values);
                MackCV = NovusShapeConversions.N_FromMatrixToMultipleCol(3, Values);
                PERCENTILE_LOWER = NovusShapeConversions.N_FromMatrixToMultipleCol(4, Values);
                PERCENTILE_UPPER = NovusShapeConversions.N_FromMatrixToMultipleCol(5, Values);

                RetValue = true;
            }
            catch { }

            // An exception from any column is swallowed and false is returned. Columns read before
            // the failure keep their new values; for example, a failure on column 3 leaves columns
            // 0 to 2 already replaced.
            return RetValue;
        }

        #endregion Matrix Property

        #region SubObject Value Matrix Property

        /// <summary>
        /// Gets the data string for the matrix
        /// </summary>
        /// <returns></returns>
        public override object[,] GetSubObjectValue(string SubobjectID)
        {
            // Matching ignores case, so "A Priori CoV" selects the CV vector. The chosen vector is
            // returned as a one-column object matrix.
            if (SubObjectIDs.Any(s => s.Equals(SubobjectID, StringComparison.OrdinalIgnoreCase)))
            {
                if (String.Compare(SubObjectIDs[0], SubobjectID, true) == 0)
                {
                    // Index 0 of SubObjectIDs maps to the a priori ratios, and each following
                    // index maps to the next grid column in order.
                    return NovusTypeConversions.MatrixFromTtoObjectMatrix(
                        (aPrioriLossRatios).N_ToMatrix());
                }
                else if (String.Compare(SubObjectIDs[1], SubobjectID, true) == 0)
                {
                    return NovusTypeConversions.MatrixFromTtoObjectMatrix(
                        (CV).N_ToMatrix());
                }
                else if (String.Compare(SubObjectIDs[2], SubobjectID, true) == 0)
                {
                    return NovusTypeConversions.MatrixFromTtoObjectMatrix(
                        (MackLR).N_ToMatrix());
                }
                else if (String.Compare(SubObjectIDs[3], SubobjectID, true) == 0)
                {
                    return NovusTypeConversions.MatrixFromTtoObjectMatrix(
                        (MackCV).N_ToMatrix());
                }
                else if (String.Compare(SubObjectIDs[4], SubobjectID, true) == 0)
                {
                    return NovusTypeConversions.MatrixFromTtoObjectMatrix(
                        (PERCENTILE_LOWER).N_ToMatrix());
                }
                else if (String.Compare(SubObjectIDs[5], SubobjectID, true) == 0)
                {
                    return NovusTypeConversions.MatrixFromTtoObjectMatrix(
                        (PERCENTILE_UPPER).N_ToMatrix());
                }
            }
            else
            {
                // An unknown ID reports a message listing every valid ID and then returns null. No
                // exception is thrown.
                string ErrorMessage = Title + " - GetSubObjectValue - API call was given the value '" + SubobjectID + "' but should be an item from the list:";
                foreach (string DataItem in SubObjectIDs)
                {
                    ErrorMessage += " " + DataItem;
                }
                ErrorHandler.Report(ErrorMessage);
            }

            // If we get here return null
            return null;
        }

        /// <summary>
        /// Sets the object data from a string, returns true if successful
        /// </summary>
        /// <param name="Values"></param>
        /// <returns></returns>
        public override bool SetSubObjectValue(string SubobjectID, object[,] Values)
        {
            // The ID is lowercased before the case-sensitive Contains check. Because every stored
            // ID is lowercase, the lookup works in effect without regard to case.
            SubobjectID = SubobjectID.ToLower();
            if (SubObjectIDs.Contains(SubobjectID))
            {
                // The input is first rebased to zero-based indexes and flattened to a row vector,
                // then converted to doubles. A column or a row from the caller therefore both
                // become the same vector.
                var rowVector = Values.N_ToZeroBasedMatrix().N_ToRowVector();
                var vector = rowVector.FromObjectVector();

                if (String.Compare(SubObjectIDs[0], SubobjectID, true) == 0)
                {
                    aPrioriLossRatios = vector;
                }
                else if (String.Compare(SubObjectIDs[1], SubobjectID, true) == 0)
                {
                    CV = vector;
                }
                else if (String.Compare(SubObjectIDs[2], SubobjectID, true) == 0)
                {
                    MackLR = vector;
                }
                else if (String.Compare(SubObjectIDs[3], SubobjectID, true) == 0)
                {
                    MackCV = vector;
                }
                else if (String.Compare(SubObjectIDs[4], SubobjectID, true) == 0)
                {
                    PERCENTILE_LOWER = vector;
                }
                else if (String.Compare(SubObjectIDs[5], SubobjectID, true) == 0)
                {
                    PERCENTILE_UPPER = vector;
                }
            }
            else
            {
                string ErrorMessage = Title + " - SetSubObjectValue - API call was given the value '" + SubobjectID + "' but should be an item from the list:";
                foreach (string DataItem in SubObjectIDs)
                {
                    ErrorMessage += " " + DataItem;
                }
                ErrorHandler.Report(ErrorMessage);

                // An unknown ID reports the valid list and returns false without changing any
                // vector. A known ID returns true, and the assignment does not mark the table for
                // recalculation.
                return false;
            }

            return true;
        }

        #endregion SubObject Value Matrix Property
        /// <summary>
        /// Gets the subobject item ids
        /// </summary>
        /// <returns></returns>
        public override string[] GetSubObjectIDs()
        {
            // This returns the internal array itself, so a caller that changes its entries also
            // changes what the sub-object lookups match.
            return SubObjectIDs;
        }

        #endregion ITableRedux Members

        /// <summary>
        /// The name of this table.
        /// </summary>
        protected override string InternalTitle
        {
            // The title is fixed and does not depend on whether this is the paid or the incurred
            // variant.
            get { return "ODP Bootstrap Bornhuetter-Ferguson Model Assumptions"; }
        }
    }
}
