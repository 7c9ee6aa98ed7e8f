/*
 * Holds the Cape Cod model assumptions for one segment as seven parallel columns with one row per
 * exposure period: a premium index shared by the paid and incurred sides, plus trend rates, a
 * derived trend index and weights for each side. The trend indices are not typed in; GetTrendIndex
 * rebuilds them from the trend rates, run by ReCalculate when the table is dirty and by
 * UpdateSource with change notifications. The columns go out and come back through project
 * key/value pairs, the serializer, a seven-column object matrix and named sub-object access, so
 * the column order set in SetToDefaultValues must stay the same across those methods. ValidateData
 * checks the columns against the rows of the cumulative paid or incurred loss triangle.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Belnevan.Client.Common;
    using SyvaLio;

    /// <summary>
    /// This class represents both the paid and the incurred Cape Cod input tables.
    /// </summary>
    public class CCInputTable : Table
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the CC Trend.
        /// </summary>
        public double[] CC_Trend { get; set; }

        /// <summary>
        /// Gets or sets the CC Weights.
        /// </summary>
        public double[] CC_Weights { get; set; }

        /// <summary>
        /// Gets or sets the CC TRENDINDX.
        /// </summary>
        public double[] CC_TRENDINDX { get; set; }

        /// <summary>
        /// Gets or sets the sub object IDs.
        /// </summary>
        public string[] SubObjectIDs { get; set; }

        /// <summary>
        /// Gets or sets the column headers.
        /// </summary>
        public string[] ColumnHeaders { get; set; }

        /// <summary>
        /// Gets or sets the CC Premium Indx.
        /// </summary>
        public double[] CC_PremiumIndx { get; set; }

        /// <summary>
        /// Gets or sets the Paid CC Trend.
        /// </summary>
        public double[] Paid_CC_Trend { get; set; }

        /// <summary>
        /// Gets or sets the Paid CC Weights.
        /// </summary>
        public double[] Paid_CC_Weights { get; set; }

        /// <summary>
        /// Gets or sets the Paid CC TRENDINDX.
        /// </summary>
        public double[] Paid_CC_TRENDINDX { get; set; }

        /// <summary>
        /// Gets or sets the Incd CC Trend.
        /// </summary>
        public double[] Incd_CC_Trend { get; set; }

        /// <summary>
        /// Gets or sets the Incd CC Weights.
        /// </summary>
        public double[] Incd_CC_Weights { get; set; }

        /// <summary>
        /// Gets or sets the Incd CC TRENDINDX.
        /// </summary>
        public double[] Incd_CC_TRENDINDX { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CCInputTable"/> class.
        /// </summary>
        public CCInputTable()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CCInputTable"/> class.
        /// </summary>
        /// <param name="theMyLOB">My LOB.</param>
        /// <param name="initAction">The init action.</param>
        public CCInputTable(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            // The columns are filled with their defaults before CalculationsON is switched on, so
            // nothing is calculated against arrays that are still unset.
            SetToDefaultValues();

            CalculationsON = true;
        }
        #endregion Constructor

        /// <summary>
        /// Updates the source.
        /// </summary>
        public void UpdateSource()
        {
            // Without a project structure there is no LiveCalculations to build the indices from,
            // so the call does nothing and the indices keep their old values.
            if (ObjectManager.ProjectStructure != null)
            {
                // The dirty flag is cleared here, unlike in ReCalculate, whether or not it was
                // set, so a later ReCalculate without the override flag will not rebuild the
                // indices again.
                NeedsCalculating = false;
                Paid_CC_TRENDINDX = GetTrendIndex(Paid_CC_Trend);
                // Each new index array is resynced and then announced through OnPropertyChanged,
                // so bound views pick up the new arrays; ReCalculate calls Invalidate instead.
                VMBase.Resync<double>(() => Paid_CC_TRENDINDX);
                Incd_CC_TRENDINDX = GetTrendIndex(Incd_CC_Trend);
                VMBase.Resync<double>(() => Incd_CC_TRENDINDX);
                OnPropertyChanged("Incd_CC_TRENDINDX");
                OnPropertyChanged("Paid_CC_TRENDINDX");
            }
        }

        /// <summary>
        /// Gets the trend index.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>The trend index.</returns>
        private double[] GetTrendIndex(double[] input)
        {
            // The trend rates are copied into a scratch array so that the caller's array is left
            // unchanged while its NaN cells are replaced. A null input throws here.
            double[] tempInput = new double[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                var d = input[i];
                // Blank (NaN) rates are passed to the processor as 0, so it only sees numbers.
                if (double.IsNaN(d))
                {
                    tempInput[i] = 0;
                }
                else
                {
                    tempInput[i] = d;
                }
            }

            // The processor's result must have at least input.Length entries, or the restoring
            // loop below throws.
            var data = ObjectManager.ProjectStructure.LiveCalculations.TrendIndexProcessor(tempInput);
            // Rows that were blank in the input are set back to NaN in the result, so a blank rate
            // gives a blank index and not the index for a 0 rate. Example: rates [0.05, NaN, 0.03]
            // are sent as [0.05, 0, 0.03], and the result's middle entry is then reset to NaN.
            for (int i = 0; i < input.Length; i++)
            {
                if (double.IsNaN(input[i]))
                {
                    data[i] = double.NaN;
                }
            }

            return data;
        }

        /// <summary>
        /// Gets the object export ID.
        /// </summary>
        /// <value>The  export ID.</value>
        protected override eDataObjectType _ExportID
        {
            get
            {
                // One export type serves this combined paid and incurred table; LoadOldData
                // separately handles the paid-only and incurred-only types.
                return eDataObjectType.ODP_Bootstrap_Model_Options_Cape_Cod;
            }
        }

        /// <summary>
        /// Sets to default values.
        /// </summary>
        public override void SetToDefaultValues()
        {
            // The base defaults are applied first, and then this table's headers, IDs and columns.
            base.SetToDefaultValues();
            // The embedded line breaks only wrap the header text for display. There are seven
            // headers, in the same column order that GetObjectData and SetObjectData use.
            ColumnHeaders = new string[]
            {
                "Premium Index","Paid Loss \nTrend\nRates", "Paid Loss \nTrend\nIndex", "Paid Loss \nWeight",  "Incurred Loss \nTrend \nRates", "Incurred Loss \nTrend \nIndex", "Incurred Loss \nWeight"
            };

            // These IDs name the sub-objects for GetSubObjectValue and SetSubObjectValue by
            // position: 0 premium index, 1 to 3 paid rates, index and weights, 4 to 6 incurred
            // rates, index and weights. The sixth entry contains a line break, so a caller must
            // pass that exact text to reach the incurred trend index.
            SubObjectIDs = new string[]
            {
                "Premium Index", "Paid Loss Trend Rates", "Paid Loss Trend Index", "Paid Loss Weight", "Incurred Loss Trend Rates", "Incurred Loss Trend \nIndex", "Incurred Loss Weight",
            };

            var structure = ObjectManager.ProjectStructure;

            // With no project structure the columns are left as they were. On first construction
            // that can mean they stay null.
            if (structure != null)
            {
                // Every column gets NumExpPeriods rows. Premium index, rates and indices start
                // blank (NaN); weights start at 1.0, the same fill values Resize uses for new
                // rows.
                CC_PremiumIndx = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, structure.NumExpPeriods);
                Paid_CC_Trend = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, structure.NumExpPeriods);
                Paid_CC_TRENDINDX = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, structure.NumExpPeriods);
                Paid_CC_Weights = NovusTypeConversions.VectorSetToDefaultValues(1.0, structure.NumExpPeriods);
                Incd_CC_Trend = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, structure.NumExpPeriods);
                Incd_CC_TRENDINDX = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, structure.NumExpPeriods);
                Incd_CC_Weights = NovusTypeConversions.VectorSetToDefaultValues(1.0, structure.NumExpPeriods);
            }
        }

        /// <summary>
        /// Adds to matlab input.
        /// </summary>
        /// <param name="KVPInfo">The KVP info.</param>
        /// <param name="SegmentIndex">Index of the segment.</param>
        /// <returns>True/False depending on success.</returns>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Only the premium index, trend rates and weights are written. The trend indices are
            // left out, and LoadFromProjectKVPs does not read them either.
            string key = null;
            string value = null;

            // Premium_Index
            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_PremiumIndx";
            value = CalsavexMatlabFormatConversions.N_ToColumnVectorString(CC_PremiumIndx);
            // AddOrUpdate overwrites any value already stored under the key, so calling this again
            // replaces the earlier values.
            KVPInfo.AddOrUpdate(key, value);

            // Premium_Index
            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_PremiumIndx";
            value = CalsavexMatlabFormatConversions.N_ToColumnVectorString(CC_PremiumIndx);
            KVPInfo.AddOrUpdate(key, value);

            // Paid_Trend
            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_Trend";
            value = CalsavexMatlabFormatConversions.N_ToColumnVectorString(Paid_CC_Trend);
            KVPInfo.AddOrUpdate(key, value);

            // Paid_Weights
            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_Weights";
            value = CalsavexMatlabFormatConversions.N_ToColumnVectorString(Paid_CC_Weights);
            KVPInfo.AddOrUpdate(key, value);

            // Incd_Trend
            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_Trend";
            value = CalsavexMatlabFormatConversions.N_ToColumnVectorString(Incd_CC_Trend);
            KVPInfo.AddOrUpdate(key, value);

            // Incd_Weights
            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_Weights";
            value = CalsavexMatlabFormatConversions.N_ToColumnVectorString(Incd_CC_Weights);
            KVPInfo.AddOrUpdate(key, value);

            // The base class adds its own entries after this table's, and its result is what this
            // method returns.
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Resizes the specified number exposures.
        /// </summary>
        /// <param name="NumberExposures">The number exposures.</param>
        /// <param name="NumberDevelopmentPeriods">The number development periods.</param>
        /// <param name="NumberSegments">The number segments.</param>
        /// <param name="rowOffset">The row offset.</param>
        /// <returns>True/False depending on success.</returns>
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // N_ReDim resizes each column to NumberExposures rows at rowOffset. New rows get the
            // same fill as in SetToDefaultValues: NaN for the premium index and trend rates, 1.0
            // for weights.
            CC_PremiumIndx = CC_PremiumIndx.N_ReDim(NumberExposures, double.NaN, rowOffset);

            Paid_CC_Trend = Paid_CC_Trend.N_ReDim(NumberExposures, double.NaN, rowOffset);
            Paid_CC_Weights = Paid_CC_Weights.N_ReDim(NumberExposures, 1.0, rowOffset);

            Incd_CC_Trend = Incd_CC_Trend.N_ReDim(NumberExposures, double.NaN, rowOffset);
            Incd_CC_Weights = Incd_CC_Weights.N_ReDim(NumberExposures, 1.0, rowOffset);

            // The two trend index columns are not resized here. They are only replaced when
            // GetTrendIndex runs on the trend rates again.
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        /// <summary>
        /// Removes the old data the was used by the service provider.
        /// </summary>
        /// <param name="includeAssumptions">if set to <c>true</c> [include assumptions].</param>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Only a request that includes assumptions resets this table's columns to their
            // defaults. Otherwise the entered values stay and only the base class clears its own
            // data.
            if (includeAssumptions)
            {
                SetToDefaultValues();
            }

            base.RemoveServiceProvidedData(includeAssumptions);
        }

        /// <summary>
        /// Recalculates the specified override dirty flag.
        /// </summary>
        /// <param name="OverrideDirtyFlag">if set to <c>true</c> [override dirty flag].</param>
        /// <returns>those items calculated.</returns>
        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            try
            {
                // The indices are rebuilt only when the table is marked dirty or the caller forces
                // it with OverrideDirtyFlag.
                if (NeedsCalculating || OverrideDirtyFlag)
                {
                    if (ObjectManager.ProjectStructure != null)
                    {
                        // The flag is cleared before GetTrendIndex runs, so if the processor
                        // throws, the table is no longer marked dirty. A later call then needs
                        // OverrideDirtyFlag to retry.
                        NeedsCalculating = false;
                        Paid_CC_TRENDINDX = GetTrendIndex(Paid_CC_Trend);
                        Incd_CC_TRENDINDX = GetTrendIndex(Incd_CC_Trend);
                        // Invalidate follows the two new index arrays, so anything depending on
                        // this table learns that its contents have changed.
                        Invalidate();
                    }
                }

                // The base recalculation runs inside the same try, so a failure there is also
                // reported as an invalid inputs error for this table.
                return base.ReCalculate(OverrideDirtyFlag);
            }
            catch (Exception ex)
            {
                // The label says CC Incurred only when the export ID is the incurred-only Cape Cod
                // type; every other type, including this table's own combined type, is reported as
                // CC Paid.
                string valueToDisplay = (GetObjectExportID() == eDataObjectType.ODP_Bootstrap_Model_Options_Cape_Cod_Incd) ? "CC Incurred" : "CC Paid";
                // Report shows the message to the user, and Log records the full exception text
                // under the name ReCalculate. The method then returns false.
                ErrorHandler.Report("Calculation of " + valueToDisplay + " inputs table could not be completed because of invalid inputs in the " + valueToDisplay + " inputs table");
                ErrorHandler.Log("Failed to calculate " + valueToDisplay + " inputs - " + ex.ToString(), "ReCalculate");
            }

            return false;
        }

        /// <summary>
        /// Loads from project KVPs.
        /// </summary>
        /// <param name="KVPInfo">The KVP info.</param>
        /// <param name="SegmentIndex">Index of the segment.</param>
        /// <returns>True/False depending on success.</returns>
        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // The keys match those in AddToMatlabInput. A missing key is parsed as an empty
            // string, so that column is set to whatever N_FromColVectorString returns for empty
            // text.
            string id = null;
            string value = null;

            // Premium_Index
            id = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_PremiumIndx";
            value = KVPInfo.ContainsKey(id) ? KVPInfo[id] : string.Empty;
            // The shared premium index is read only from the paid key. The copy that
            // AddToMatlabInput writes under the incurred key is not read back.
            CC_PremiumIndx = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(value);

            // Paid_Trend
            id = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_Trend";
            value = KVPInfo.ContainsKey(id) ? KVPInfo[id] : string.Empty;
            Paid_CC_Trend = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(value);

            // Paid_Weights
            id = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_Weights";
            value = KVPInfo.ContainsKey(id) ? KVPInfo[id] : string.Empty;
            Paid_CC_Weights = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(value);

            // Incd_Trend
            id = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_Trend";
            value = KVPInfo.ContainsKey(id) ? KVPInfo[id] : string.Empty;
            Incd_CC_Trend = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(value);

            // Incd_Weights
            id = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_Weights";
            value = KVPInfo.ContainsKey(id) ? KVPInfo[id] : string.Empty;
            Incd_CC_Weights = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(value);

            // The trend indices are not stored under keys, so after loading they keep their
            // previous arrays until ReCalculate or UpdateSource rebuilds them.
            return base.LoadFromProjectKVPs(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Serializes the object.
        /// </summary>
        /// <param name="serializer">The serializer.</param>
        /// <param name="isLoading">if set to <c>true</c> [is loading].</param>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Serialize properties
            serializer.Serialize(() => CC_PremiumIndx);
            // All seven columns are serialized, including the two derived trend indices, so a
            // loaded table shows its indices without recalculating first.
            serializer.Serialize(() => Paid_CC_Trend);
            serializer.Serialize(() => Paid_CC_TRENDINDX);
            serializer.Serialize(() => Paid_CC_Weights);
            serializer.Serialize(() => Incd_CC_Trend);
            serializer.Serialize(() => Incd_CC_TRENDINDX);
            serializer.Serialize(() => Incd_CC_Weights);
        }

        /// <summary>
        /// Loads the old fmt data.
        /// </summary>
        /// <param name="file">The NovusFile.</param>
        /// <param name="eType">The data type.</param>
        public override void LoadOldData(NovusFile file, eDataObjectType eType)
        {
            // The serializer comes from the file and is bound to this table, so the values it
            // reads go straight into this table's properties.
            Serializer serializer = file.GetSerializer(this);

            // In this data the paid and incurred assumptions are separate objects that use the
            // same field names (CC_Trend, CC_TRENDINDX, CC_Weights). eType decides which side's
            // properties those fields fill. Any other type reads nothing.
            switch (eType)
            {
                case eDataObjectType.ODP_Bootstrap_Model_Options_Cape_Cod_Paid:
                    // Only the paid object carries the premium index, and it is read under its own
                    // property name.
                    serializer.Serialize(() => CC_PremiumIndx);
                    // The second argument is the name the field is stored under, so the stored
                    // CC_Trend field is read into Paid_CC_Trend.
                    serializer.Serialize(() => Paid_CC_Trend, "CC_Trend");
                    serializer.Serialize(() => Paid_CC_TRENDINDX, "CC_TRENDINDX");
                    serializer.Serialize(() => Paid_CC_Weights, "CC_Weights");
                    break;

                case eDataObjectType.ODP_Bootstrap_Model_Options_Cape_Cod_Incd:
                    // The incurred object has no premium index, so the shared column keeps
                    // whatever the paid case or the defaults gave it.
                    serializer.Serialize(() => Incd_CC_Trend, "CC_Trend");
                    serializer.Serialize(() => Incd_CC_TRENDINDX, "CC_TRENDINDX");
                    serializer.Serialize(() => Incd_CC_Weights, "CC_Weights");
                    break;
            }
        }

        /// <summary>
        /// Validates the data.
        /// </summary>
        /// <param name="ForClass">what model class.</param>
        /// <param name="ForServiceType">the service types to validate.</param>
        /// <returns> True/False depending on success.</returns>
        public override bool ValidateData(DataValidation.ModelClass ForClass = DataValidation.ModelClass.All, params DataValidation.ModelExecutionTypes[] ForServiceType)
        {
            bool validationPassed = true;

            // With no service types, the default model class or the Hetero class, no checks run
            // and the method reports success.
            if (ForServiceType == null || ForServiceType.Length == 0 || ForClass == default(DataValidation.ModelClass) || ForClass == DataValidation.ModelClass.Hetero)
            {
                return validationPassed;
            }

            // The paid and incurred blocks are independent. Both run when both service types are
            // requested, and every failed rule adds its own item and clears the result.
            if (ForServiceType.Contains(DataValidation.ModelExecutionTypes.Paid_ODP_CAPE_COD))
            {
                // The cast expects the segment to hold a cumulative paid loss Triangle. A missing
                // object would make the calls below throw.
                var triangle = ((Triangle)SegmentOwner.FindObjectFromExportID(eDataObjectType.Paid_Loss_Cumulative));
                // The index of the first row with any non-NaN cell. The range checks below are
                // skipped when it is negative or past the end of a column.
                var firstRowPaidWithData = triangle.FirstRowNumberWhereDataPart(cell => !double.IsNaN(cell));

                // One flag per triangle row, true where that row has any non-NaN cell. The weight
                // check uses it.
                var rowHasDataCumPaidLossTriangle = triangle.AnyRowsWhereDataPart(cell => !double.IsNaN(cell));

                // Rows from the first data row to the end of the column are checked. Example:
                // first row 2 in a 5-row column gives Enumerable.Range(2, 3), so rows 2, 3 and 4
                // must pass ValidateByCriteria(0), described to the user as greater than zero.
                if (firstRowPaidWithData >= 0 && firstRowPaidWithData < CC_PremiumIndx.Length && Enumerable.Range(firstRowPaidWithData, CC_PremiumIndx.Length - firstRowPaidWithData).Any(i => !CC_PremiumIndx[i].ValidateByCriteria(0)))
                {
                    Validation.AddItem(
                        Validation.FullNameMap[DataValidation.ModelExecutionTypes.Paid_ODP_CAPE_COD],
                        SegmentOwner.Name,
                        "ODP Model Options - Cape Cod",
                        " 'Premium Index' column must contain values greater than zero for all rows starting from the first row where there are entries in 'Cumulative Paid Loss' triangle",
                        this);
                    validationPassed = false;
                }

                // The same row range applies to the paid trend rates, and the criteria passed to
                // ValidateByCriteria are described to the user as greater than -1.
                if (firstRowPaidWithData >= 0 && firstRowPaidWithData < Paid_CC_Trend.Length && Enumerable.Range(firstRowPaidWithData, Paid_CC_Trend.Length - firstRowPaidWithData).Any(i => !Paid_CC_Trend[i].ValidateByCriteria(-1, double.NaN)))
                {
                    Validation.AddItem(
                        Validation.FullNameMap[DataValidation.ModelExecutionTypes.Paid_ODP_CAPE_COD],
                        SegmentOwner.Name,
                        "ODP Model Options - Cape Cod",
                        " 'Trend Rates' column must contain values greater than -1 for all rows starting from the first row where there are entries in 'Cumulative Paid Loss' triangle",
                        this);
                    validationPassed = false;
                }

                // Weights are checked only when the triangle has exactly as many rows as the
                // weight column, and only on rows where the triangle has data. A weight on an
                // empty row is never rejected.
                if (rowHasDataCumPaidLossTriangle.Length == Paid_CC_Weights.Length && Enumerable.Range(0, rowHasDataCumPaidLossTriangle.Length).Any(i => rowHasDataCumPaidLossTriangle[i] && !Paid_CC_Weights[i].ValidateByCriteria(double.NaN, 0, double.NaN, 1)))
                {
                    Validation.AddItem(
                        Validation.FullNameMap[DataValidation.ModelExecutionTypes.Paid_ODP_CAPE_COD],
                        SegmentOwner.Name,
                        "ODP Model Options - Cape Cod",
                        " 'Weight' column must contain values between 0 and 1 where there are entries in corresponding rows in 'Cumulative Paid Loss' triangle",
                        this);
                    validationPassed = false;
                }
            }

            if (ForServiceType.Contains(DataValidation.ModelExecutionTypes.Incurred_ODP_Cape_Cod))
            {
                // The incurred block repeats the paid rules against the cumulative incurred loss
                // triangle, with the incurred rate and weight columns and the same shared premium
                // index.
                var triangle = ((Triangle)SegmentOwner.FindObjectFromExportID(eDataObjectType.Incd_Loss_Cumulative));
                var firstRowIncurredWithData = triangle.FirstRowNumberWhereDataPart(cell => !double.IsNaN(cell));

                var rowHasDataCumIncdLossTriangle = triangle.AnyRowsWhereDataPart(cell => !double.IsNaN(cell));

                // Because the premium index is shared, a bad value can be reported twice, once
                // under the paid service and once under the incurred service, when both are
                // requested.
                if (firstRowIncurredWithData >= 0 && firstRowIncurredWithData < CC_PremiumIndx.Length && Enumerable.Range(firstRowIncurredWithData, CC_PremiumIndx.Length - firstRowIncurredWithData).Any(i => !CC_PremiumIndx[i].ValidateByCriteria(0)))
                {
                    Validation.AddItem(
                        Validation.FullNameMap[DataValidation.ModelExecutionTypes.Incurred_ODP_Cape_Cod],
                        SegmentOwner.Name,
                        "ODP Model Options - Cape Cod",
                        " 'Premium Index' column must contain values greater than zero for all rows starting from the first row where there are entries in 'Cumulative Incurred Loss' triangle",
                        this);
                    validationPassed = false;
                }

                if (firstRowIncurredWithData >= 0 && firstRowIncurredWithData < Incd_CC_Trend.Length && Enumerable.Range(firstRowIncurredWithData, Incd_CC_Trend.Length - firstRowIncurredWithData).Any(i => !Incd_CC_Trend[i].ValidateByCriteria(-1, double.NaN)))
                {
                    Validation.AddItem(
                        Validation.FullNameMap[DataValidation.ModelExecutionTypes.Incurred_ODP_Cape_Cod],
                        SegmentOwner.Name,
                        "ODP Model Options - Cape Cod",
                        " 'Trend Rates' column must contain values greater than -1 for all rows starting from the first row where there are entries in 'Cumulative Incurred Loss' triangle",
                        this);
                    validationPassed = false;
                }

                // As on the paid side, a length mismatch between the triangle rows and the weight
                // column skips this check altogether.
                if (rowHasDataCumIncdLossTriangle.Length == Incd_CC_Weights.Length && Enumerable.Range(0, rowHasDataCumIncdLossTriangle.Length).Any(i => rowHasDataCumIncdLossTriangle[i] && !Incd_CC_Weights[i].ValidateByCriteria(double.NaN, 0, double.NaN, 1)))
                {
                    Validation.AddItem(
                        Validation.FullNameMap[DataValidation.ModelExecutionTypes.Incurred_ODP_Cape_Cod],
                        SegmentOwner.Name,
                        "ODP Model Options - Cape Cod",
                        " 'Weight' column must contain values between 0 and 1 where there are entries in corresponding rows in 'Cumulative Incurred Loss' triangle",
                        this);
                    validationPassed = false;
                }
            }

            // The result is false if any rule failed. All failures have already been added to
            // Validation, so one call reports every problem it found.
            return validationPassed;
        }

        /// <summary>
        /// The columns are laid out side by side in SubObjectIDs order. The premium index length
        /// sets the row count, so the other columns are expected to have that same length.
        /// </summary>
        public override object[,] GetObjectData()
        {
            eDataObjectType localExportID = GetObjectExportID();

            object[,] return_value = NovusShapeConversions.N_MultipleColToMatrix(
                CC_PremiumIndx.Length,
                CC_PremiumIndx,
                Paid_CC_Trend,
                Paid_CC_TRENDINDX,
                Paid_CC_Weights,
                Incd_CC_Trend,
                Incd_CC_TRENDINDX,
                Incd_CC_Weights
                ).MatrixFromTtoObjectMatrix();

            return return_value;
        }

        /// <summary>
        /// Reads columns 0 to 6 of the matrix back in the order GetObjectData wrote them. It always
        /// returns true, and a write to an index column is stored as given without marking the
        /// table dirty.
        /// </summary>
        public override bool SetObjectData(object[,] Values)
        {
            eDataObjectType eObjectType = GetObjectExportID();

            CC_PremiumIndx = NovusShapeConversions.N_FromMatrixToMultipleCol(0, Values); // 0 based indexing
            Paid_CC_Trend = NovusShapeConversions.N_FromMatrixToMultipleCol(1, Values);
            Paid_CC_TRENDINDX = NovusShapeConversions.N_FromMatrixToMultipleCol(2, Values);
            Paid_CC_Weights = NovusShapeConversions.N_FromMatrixToMultipleCol(3, Values);
            Incd_CC_Trend = NovusShapeConversions.N_FromMatrixToMultipleCol(4, Values);
            Incd_CC_TRENDINDX = NovusShapeConversions.N_FromMatrixToMultipleCol(5, Values);
            Incd_CC_Weights = NovusShapeConversions.N_FromMatrixToMultipleCol(6, Values);

            return true;
        }

        /// <summary>
        /// Gets a child table value.
        /// </summary>
        /// <param name="SubobjectID">The child table ID.</param>
        /// <returns> requested value.</returns>
        public override object[,] GetSubObjectValue(string SubobjectID)
        {
            // The membership test ignores case, so an ID that differs from an entry only in case
            // is accepted, and the matching position picks the column.
            if (SubObjectIDs.Any(s => s.Equals(SubobjectID, StringComparison.OrdinalIgnoreCase)))
            {
                // The branches use the fixed positions from SetToDefaultValues, so reordering
                // SubObjectIDs changes which column each ID returns.
                if (string.Compare(SubObjectIDs[0], SubobjectID, true) == 0)
                {
                    return CC_PremiumIndx.N_ToMatrix().MatrixFromTtoObjectMatrix();
                }
                else if (string.Compare(SubObjectIDs[1], SubobjectID, true) == 0)
                {
                    return Paid_CC_Trend.N_ToMatrix().MatrixFromTtoObjectMatrix();
                }
                else if (string.Compare(SubObjectIDs[2], SubobjectID, true) == 0)
                {
                    return Paid_CC_TRENDINDX.N_ToMatrix().MatrixFromTtoObjectMatrix();
                }
                else if (string.Compare(SubObjectIDs[3], SubobjectID, true) == 0)
                {
                    return Paid_CC_Weights.N_ToMatrix().MatrixFromTtoObjectMatrix();
                }
                else if (string.Compare(SubObjectIDs[4], SubobjectID, true) == 0)
                {
                    return Incd_CC_Trend.N_ToMatrix().MatrixFromTtoObjectMatrix();
                }
                else if (string.Compare(SubObjectIDs[5], SubobjectID, true) == 0)
                {
                    return Incd_CC_TRENDINDX.N_ToMatrix().MatrixFromTtoObjectMatrix();
                }
                else if (string.Compare(SubObjectIDs[6], SubobjectID, true) == 0)
                {
                    return Incd_CC_Weights.N_ToMatrix().MatrixFromTtoObjectMatrix();
                }
            }
            else
            {
                // For an unknown ID the user is shown the given value and every valid ID, and null
                // is returned.
                string msg = Title + " - " + "GetSubObjectValue" + " - API call was given the value '" + SubobjectID + "' but should be an item from the list:";
                foreach (string s in SubObjectIDs)
                {
                    msg += " " + s;
                }

                ErrorHandler.Report(msg);
            }

            return null;
        }

        /// <summary>
        /// Sets a child table value.
        /// </summary>
        /// <param name="SubobjectID">The sub-object ID.</param>
        /// <param name="Values">the new values.</param>
        /// <returns> True/False dependign on success.</returns>
        public override bool SetSubObjectValue(string SubobjectID, object[,] Values)
        {
            // The comparisons below already ignore case, so lowering the ID does not change which
            // entry matches, though the error message shows the lowered text.
            SubobjectID = SubobjectID.ToLower(); // Convert all comparible strings to lower for comparison.
            if (SubObjectIDs.Any(s => s.Equals(SubobjectID, StringComparison.OrdinalIgnoreCase)))
            {
                // The incoming matrix is flattened to a vector of values first, so a row or a
                // column of cells gives the same array for whichever column matches.
                var values = Values.N_ToZeroBasedMatrix().N_ToRowVector().FromObjectVector();

                if (string.Compare(SubObjectIDs[0], SubobjectID, true) == 0)
                {
                    CC_PremiumIndx = values;
                }
                else if (string.Compare(SubObjectIDs[1], SubobjectID, true) == 0)
                {
                    Paid_CC_Trend = values;
                }
                else if (string.Compare(SubObjectIDs[2], SubobjectID, true) == 0)
                {
                    // A trend index written here replaces the derived values as given. The next
                    // ReCalculate or UpdateSource overwrites it from the trend rates.
                    Paid_CC_TRENDINDX = values;
                }
                else if (string.Compare(SubObjectIDs[3], SubobjectID, true) == 0)
                {
                    Paid_CC_Weights = values;
                }
                else if (string.Compare(SubObjectIDs[4], SubobjectID, true) == 0)
                {
                    Incd_CC_Trend = values;
                }
                else if (string.Compare(SubObjectIDs[5], SubobjectID, true) == 0)
                {
                    Incd_CC_TRENDINDX = values;
                }
                else if (string.Compare(SubObjectIDs[6], SubobjectID, true) == 0)
                {
                    Incd_CC_Weights = values;
                }
            }
            else
            {
                // As in GetSubObjectValue, an unknown ID is reported along with the list of valid
                // IDs. The method returns false and changes no column.
                string msg = Title + " - " + "SetSubObjectValue" + " - API call was given the value '" + SubobjectID + "' but should be an item from the list:";
                foreach (string s in SubObjectIDs)
                {
                    msg += " " + s;
                }

                ErrorHandler.Report(msg);
                return false;
            }

            return true;
        }

        /// <summary>
        /// This fixed title is used for the table wherever the base class asks for InternalTitle.
        /// </summary>
        protected override string InternalTitle
        {
            get
            {
                return "ODP Bootstrap Cape Cod Model Assumptions";
            }
        }
    }
}
