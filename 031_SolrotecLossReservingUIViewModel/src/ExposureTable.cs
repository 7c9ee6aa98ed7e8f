/*
 * Keeps three per-period columns (earned premium, ultimate premium and exposures) for one segment,
 * but holds no arrays of its own: each column is read and written through the base class's last
 * diagonal for a ReservePro input id, and SetMapping can redirect those ids through a
 * StochasticTableMapper. The column totals are cached fields that CalcTotals refreshes and that
 * the Resync calls then announce to the view. The same three columns move through prefixed KVP
 * dictionaries, the serializer and object matrices for the public API, always in the fixed order
 * earned premium, ultimate premium, exposures. ValidateData checks the exposures column against
 * the reported claims triangle and the chain-ladder options before certain model runs.
 */
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using SyvaLio;
using Solrotec.LossReserving.UI.ViewModel.Model;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class ExposureTable : RPColumnInputs
    {
        #region Properties

        #region Protected Memebers
        protected override eDataObjectType _ExportID => eDataObjectType.Premiums_And_Exposures;
        protected override string InternalTitle => "Premium & Exposure Data";
        #endregion

        /// <summary>
        /// Lowercased copies of ColumnHeaders, built in SetToDefaultValues; index 0, 1 and 2 select
        /// Col1Data, Col2Data and Col3Data in the sub-object API.
        /// </summary>
        public string[] SubObjectIDs { get; set; }
        public string[] ColumnHeaders { get; set; }

        /// <summary>
        /// Each ColNData accessor goes through the base last diagonal keyed by the matching id
        /// field, so after SetMapping the same property reads and writes the mapped input.
        /// </summary>
        public double[] Col1Data
        {
            get => GetLastDiagonal(_earnedPremium);
            set => SetLastDiagonal(_earnedPremium, value);
        }

        public double[] Col2Data
        {
            get => GetLastDiagonal(_ultimatePremiumsId);
            set => SetLastDiagonal(_ultimatePremiumsId, value);
        }

        public double[] Col3Data
        {
            get => GetLastDiagonal(_exposureId);
            set => SetLastDiagonal(_exposureId, value);
        }

        /// <summary>
        /// Cached sums that are not recomputed on read; only CalcTotals, SetToDefaultValues and
        /// LoadFromProjectKVPs change them.
        /// </summary>
        public double Col1Total { get; set; }
        public double Col2Total { get; set; }
        public double Col3Total { get; set; }
        public string[] RowHeaders { get; set; }

        #endregion

        /// <summary>
        /// These ids start as the unmapped inputs and are replaced only by SetMapping.
        /// </summary>
        private ReservePro.Inputs _exposureId = ReservePro.Inputs.Exposures;
        private ReservePro.Inputs _ultimatePremiumsId = ReservePro.Inputs.UltimatePremiums;
        private ReservePro.Inputs _earnedPremium = ReservePro.Inputs.EarnedPremium;

        #region Constructors

        /// <summary>
        /// Sets no defaults, so ColumnHeaders, SubObjectIDs and RowHeaders stay null until
        /// SetToDefaultValues runs.
        /// </summary>
        public ExposureTable() : base() { }

        /// <summary>
        /// Passes a no-op init action, fills the defaults, and only then turns CalculationsON on.
        /// </summary>
        public ExposureTable(Segment theMyLOB) : base(theMyLOB, (t) => { }) { SetToDefaultValues(); CalculationsON = true; }

        #region Mapping

        public void SetMapping(StochasticTableMapper tm)
        {
            // A null mapper leaves all three current ids unchanged.
            if (null == tm) return;
            _exposureId = GetMappedId(tm, ReservePro.Inputs.Exposures);
            _ultimatePremiumsId = GetMappedId(tm, ReservePro.Inputs.UltimatePremiums);
            _earnedPremium = GetMappedId(tm, ReservePro.Inputs.EarnedPremium);
        }

        private ReservePro.Inputs GetMappedId(StochasticTableMapper tm, ReservePro.Inputs id)
        {
            // The mapper returns a catalog id that is cast back to the input enum.
            return (ReservePro.Inputs)tm.GetMappedCatalogId(id);
        }

        #endregion Mapping

        #endregion

        #region Public Methods

        public void UpdateSource()
        {
            UpdateDependantObjects();
        }

        /// <summary>
        /// Refreshes the totals and announces only the three totals, not the columns;
        /// ResyncRPColumns announces both.
        /// </summary>
        public void UpdateDependantObjects()
        {
            CalcTotals();

            // Notify Totals updated
            Resync(() => Col1Total);
            Resync(() => Col2Total);
            Resync(() => Col3Total);
        }

        public void ResyncRPColumns()
        {
            CalcTotals();

            // Notify Columns Updated
            Resync(() => Col1Data);
            Resync(() => Col1Total);

            Resync(() => Col2Data);
            Resync(() => Col2Total);

            Resync(() => Col3Data);
            Resync(() => Col3Total);
        }

        #region Serialization, Setting, Resizing Interfaces

        /// <summary>
        /// For example, "Earned Premium" becomes the sub-object ID "earned premium".
        /// </summary>
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            ColumnHeaders = new[] { "Earned Premium", "Ultimate Premium", "Ultimate Exposures" };
            SubObjectIDs = new string[ColumnHeaders.Length];
            for (int i = 0; i < SubObjectIDs.Length; ++i)
                SubObjectIDs[i] = ColumnHeaders[i].ToLower();

            Col1Total = 0.0;
            Col2Total = 0.0;
            Col3Total = 0.0;

            // Without a project structure, RowHeaders keeps its earlier value.
            if (ObjectManager.ProjectStructure != null)
                RowHeaders = ObjectManager.ProjectStructure.LiveCalculations.ExpDateTotProcessor(GetDataFormat());
        }

        /// <summary>
        /// Writes each column as a row vector string under the segment prefix plus
        /// "EarnedPremiums", "UltPremiums" or "EarnedExposures"; AddOrUpdate replaces any value
        /// already stored under those keys.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string sPre_ = "";
            string s = "";

            // Earned Premium
            sPre_ = Utilities.CreateLOBPrefix(SegmentIndex) + "EarnedPremiums";
            s = Col1Data.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(sPre_, s);

            // Ultimate Premium
            sPre_ = Utilities.CreateLOBPrefix(SegmentIndex) + "UltPremiums";
            s = Col2Data.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(sPre_, s);

            // Ultimate Exposure
            sPre_ = Utilities.CreateLOBPrefix(SegmentIndex) + "EarnedExposures";
            s = Col3Data.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(sPre_, s);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        #endregion

        #region Calculation Methods

        /// <summary>
        /// Each total comes from the live calculations' Sum over the current column as returned
        /// through the mapped id.
        /// </summary>
        private void CalcTotals()
        {
            Col1Total = ObjectManager.ProjectStructure.LiveCalculations.Sum(Col1Data);
            Col2Total = ObjectManager.ProjectStructure.LiveCalculations.Sum(Col2Data);
            Col3Total = ObjectManager.ProjectStructure.LiveCalculations.Sum(Col3Data);
        }

        /// <summary>
        /// Headers and totals are refreshed only when the table is dirty or the override flag is
        /// set, the call is not from automation and a project structure exists; base.ReCalculate
        /// runs in every case.
        /// </summary>
        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            if (NeedsCalculating || OverrideDirtyFlag)
            {
                if (!ObjectManager.isFromAutomation)
                {
                    if (ObjectManager.ProjectStructure != null)
                    {
                        RowHeaders = ObjectManager.ProjectStructure.LiveCalculations.ExpDateTotProcessor(GetDataFormat());

                        CalcTotals();

                        Invalidate();
                    }
                }
            }

            return base.ReCalculate(OverrideDirtyFlag);
        }

        /// <summary>
        /// Reads the same three keys that AddToMatlabInput writes. A missing key becomes
        /// string.Empty before parsing. Each total is set here with Total() instead of the live
        /// calculations' Sum.
        /// </summary>
        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string sPre_ = "";  // string representing prefix for kvp keys
            string s = "";      // placeholder to hold string output from retrieving key-values

            // Earned Premium
            sPre_ = Utilities.CreateLOBPrefix(SegmentIndex) + "EarnedPremiums";
            s = KVPInfo.ContainsKey(sPre_) ? KVPInfo[sPre_] : string.Empty;
            Col1Data = s.N_FromColVectorString<double>();
            Col1Total = Col1Data.Total();

            // Ultimate Premium
            sPre_ = Utilities.CreateLOBPrefix(SegmentIndex) + "UltPremiums";
            s = KVPInfo.ContainsKey(sPre_) ? KVPInfo[sPre_] : string.Empty;
            Col2Data = s.N_FromColVectorString<double>();
            Col2Total = Col2Data.Total();

            // Ultimate Exposure
            sPre_ = Utilities.CreateLOBPrefix(SegmentIndex) + "EarnedExposures";
            s = KVPInfo.ContainsKey(sPre_) ? KVPInfo[sPre_] : string.Empty;
            Col3Data = s.N_FromColVectorString<double>();
            Col3Total = Col3Data.Total();

            return base.LoadFromProjectKVPs(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// The three columns go to the serializer, under the KVP key names, only when isLoading is
        /// true; base.Serialize is not called.
        /// </summary>
        public override void Serialize(Serializer s, bool isLoading)
        {
            // Serialize any data that is part of this class
            if (isLoading)
            {
                s.Serialize(() => Col1Data, "EarnedPremiums");
                s.Serialize(() => Col2Data, "UltPremiums");
                s.Serialize(() => Col3Data, "EarnedExposures");
            }
        }

        #endregion

        #region Validation Methods
        public override bool ValidateData(DataValidation.ModelClass ForClass = DataValidation.ModelClass.All, params DataValidation.ModelExecutionTypes[] ForServiceType)
        {
            bool isValid = true;

            // With no execution types requested, no checks run and the table counts as valid.
            if (ForServiceType == null || ForServiceType.Length == 0)
                return isValid;

            // Matches the four Hayne MLE incremental-frequency execution types, the only ones that
            // need the exposure-versus-claims check.
            Func<DataValidation.ModelExecutionTypes, bool> HaynerExposureCheck =
                (met) => met == DataValidation.ModelExecutionTypes.HayneMLE_IncFrequencyBS ||
                         met == DataValidation.ModelExecutionTypes.HayneMLE_IncFrequencyCC||
                         met == DataValidation.ModelExecutionTypes.HayneMLE_IncFrequencyCL ||
                         met == DataValidation.ModelExecutionTypes.HayneMLE_IncFrequencyHC;

            if (ForServiceType.Any(HaynerExposureCheck))
            {
                Triangle ReportedClaimsTriangle =
                    (Triangle)SegmentOwner.FindObjectFromExportID(eDataObjectType.Reported_Claims_Cumulative);

                // One flag per triangle row, true where the row has at least one non-NaN cell.
                var cumReportedClaimsTriangleRowContainsValue =
                    ReportedClaimsTriangle.AnyRowsWhereDataPart(cell => !Double.IsNaN(cell));

                // Fails when the exposures hold no user input at all. When the lengths match, it
                // also fails when any row that has claims has an exposure that is not greater than
                // zero, and !(x > 0) counts NaN as well. Example: flags [true, false, true] with
                // exposures [10, 0, NaN] fail on row 2, while the 0 on row 1 passes because that
                // row has no claims.
                if (!Col3Data.ContainsUserInput() ||
                    (cumReportedClaimsTriangleRowContainsValue.Length == Col3Data.Length &&
                     Enumerable.Range(0, Col3Data.Length).Any(i => cumReportedClaimsTriangleRowContainsValue[i] && !(Col3Data[i] > 0))))
                {
                    isValid = false;
                    // Adds one validation item for each requested Hayne type, not just one item in
                    // total.
                    foreach (DataValidation.ModelExecutionTypes met in ForServiceType.Where(HaynerExposureCheck))
                        Validation.AddItem(Validation.FullNameMap[met],
                            SegmentOwner.Name,
                            "Exposures",
                            "Values in Exposures table should be greater than zero, where there are entries in corresponding rows in Reported Claims triangle",
                            this, -1);
                }
            }

            // This check applies only when chain-ladder options exist and EnableExpoAdjP is true.
            // It adds one item for each requested Mack bootstrap type while the exposures lack
            // user input.
            CLModelOptions clmo = SegmentOwner.FindObjectFromExportID(eDataObjectType.CL_ModelOptions) as CLModelOptions;
            if (clmo != null)
                if (clmo.EnableExpoAdjP == true)
                {
                    DataValidation.ModelExecutionTypes[] mets = new[] { DataValidation.ModelExecutionTypes.MackBootstrap_Ultimate,
                        DataValidation.ModelExecutionTypes.MackBootstrap_TimeHorizon};
                    
                    foreach (DataValidation.ModelExecutionTypes met in ForServiceType.Intersect(mets))
                        if(!Col3Data.ContainsUserInput())
                        {
                            Validation.AddItem(Validation.FullNameMap[met],
                            SegmentOwner.Name,
                            "Exposures",
                            $" User input is required for the Exposures table.",
                            this, -1);
                            isValid = false;
                        }
                }

            // Adds an item for every requested execution type; this check does not change the
            // returned flag.
            if (Col1Data == null)
            {
                foreach (DataValidation.ModelExecutionTypes met in ForServiceType)
                    Validation.AddItem(Validation.FullNameMap[met], SegmentOwner.Name, "Unearned Premium - Cumulative",
                    "Table used in 'Unearned Premium' field is missing", this, -1);
            }
            

            return isValid;
        }
        #endregion

        #region Public API Methods

        #region GetObjectData

        /// <summary>
        /// Builds a matrix with Col1Data.Length rows and three columns in the order earned premium,
        /// ultimate premium, exposures.
        /// </summary>
        public override object[,] GetObjectData()
        {
            return Col1Data.Length.N_MultipleColToMatrix(Col1Data, Col2Data, Col3Data)
                .MatrixFromTtoObjectMatrix();
        }

        #endregion GetObjectData

        #region SetObjectData

        public override bool SetObjectData(object[,] Values)
        {
            // Matrix columns 0, 1 and 2 map onto the three columns, and the method returns true
            // without checking the shape.
            Col1Data = NovusShapeConversions.N_FromMatrixToMultipleCol(0, Values);
            Col2Data = NovusShapeConversions.N_FromMatrixToMultipleCol(1, Values);
            Col3Data = NovusShapeConversions.N_FromMatrixToMultipleCol(2, Values);

            return true;
        }

        #endregion SetObjectData

        #region GetSubObjectValue

        /// <summary>
        /// Matches case-insensitively. An unknown ID reports an error listing the valid IDs and
        /// returns null.
        /// </summary>
        public override object[,] GetSubObjectValue(string SubobjectID)
        {
            if (SubObjectIDs.Any(s => s.Equals(SubobjectID, StringComparison.OrdinalIgnoreCase)))
            {
                if (string.Compare(SubObjectIDs[0], SubobjectID, true) == 0)
                    return Col1Data.N_ToMatrix().MatrixFromTtoObjectMatrix();
                if (string.Compare(SubObjectIDs[1], SubobjectID, true) == 0)
                    return Col2Data.N_ToMatrix().MatrixFromTtoObjectMatrix();
                if (string.Compare(SubObjectIDs[2], SubobjectID, true) == 0)
                    return Col3Data.N_ToMatrix().MatrixFromTtoObjectMatrix();
            }
            else
            {
                string sError = Title + " - GetSubObjectValue - API call was given the value '" + SubobjectID + "' but should be an item from the list:";
                foreach (string s in SubObjectIDs)
                    sError += " " + s;
                ErrorHandler.Report(sError);
            }

            return null;
        }

        #endregion GetSubObjectValue

        #region SetSubObjectValue

        public override bool SetSubObjectValue(string SubobjectID, object[,] Values)
        {
            // The ID is lowercased first because Contains compares case-sensitively, and the
            // stored IDs are all lowercase.
            SubobjectID = SubobjectID.ToLower();
            if (SubObjectIDs.Contains(SubobjectID))
            {
                // Whatever the input shape, the values are flattened to a zero-based row vector of
                // doubles before being assigned to the chosen column.
                double[] vals = Values.N_ToZeroBasedMatrix().N_ToRowVector().FromObjectVector();
                if (string.Compare(SubObjectIDs[0], SubobjectID, true) == 0)
                    Col1Data = vals;
                else if (string.Compare(SubObjectIDs[1], SubobjectID, true) == 0)
                    Col2Data = vals;
                else if (string.Compare(SubObjectIDs[2], SubobjectID, true) == 0)
                    Col3Data = vals;
            }
            else
            {
                // An unknown ID is reported with the list of valid IDs and leaves every column
                // unchanged.
                string sError = Title + " - SetSubObjectValue - API call was given the value '" + SubobjectID + "' but should be an item from the list:";
                foreach (string s in SubObjectIDs)
                    sError += " " + s;
                ErrorHandler.Report(sError);
                return false;
            }

            return true;
        }

        #endregion SetSubObjectValue

        #region GetSubObjectIDs

        public override string[] GetSubObjectIDs()
        {
            return SubObjectIDs;
        }

        #endregion GetSubObjectIDs

        #endregion Public API Methods

        #endregion
    }
}
