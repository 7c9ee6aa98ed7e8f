/*
 * Holds two per-exposure-period columns: selected ultimate claim counts and ultimate losses. Claim
 * counts use base last-diagonal storage under an id that SetMapping can redirect, while losses use
 * the base column input under the fixed UltimateLoss id, which no mapping changes. Totals come
 * from CalcTotals through LiveCalculations and are announced with Resync. ValidateData checks
 * claim counts against the paid loss triangle for the Hayne severity models. The object API
 * exposes both columns as a matrix or by the sub-object ids "ultimate claims" and "ultimate
 * losses".
 */
using Belnevan.Client.Common;
using System;
using System.Linq;
using SyvaLio;
using Solrotec.LossReserving.UI.ViewModel.Model;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class UltimateClaimsAndLosses : RPColumnInputs
    {
        /// <summary>
        /// Private and set only in SetToDefaultValues; index 0 means Col1Data and index 1 means
        /// Col2Data.
        /// </summary>
        private string[] SubObjectIDs { get; set; }

        protected override string InternalTitle => "Selected Ultimate Claim Count & Ultimate Losses";

        /// <summary>
        /// Read and written through the last-diagonal storage keyed by _ultimateClaims, so
        /// SetMapping changes which input this property addresses.
        /// </summary>
        public double[] Col1Data { get => GetLastDiagonal(_ultimateClaims); set => SetLastDiagonal(_ultimateClaims, value); }
        public double[] Col2Data { get => GetColumnInput(ReservePro.Inputs.UltimateLoss); set => SetColumnInput(ReservePro.Inputs.UltimateLoss, value); }
        private ReservePro.Inputs _ultimateClaims = ReservePro.Inputs.UltimateClaims;

        public double Col1Total { get; set; }
        public double Col2Total { get; set; }

        #region Constructors
        public UltimateClaimsAndLosses() : base() { }
        /// <summary>
        /// Defaults are set, but unlike ExposureTable this constructor does not turn
        /// CalculationsON.
        /// </summary>
        public UltimateClaimsAndLosses(Segment segment) : base(segment, (t) => { }) { SetToDefaultValues(); }

        #region Mapping

        /// <summary>
        /// A null mapper keeps the default UltimateClaims id; only the claims column can be
        /// remapped.
        /// </summary>
        public void SetMapping(StochasticTableMapper tm)
        {
            if (null == tm) return;
            _ultimateClaims = (ReservePro.Inputs)tm.GetMappedCatalogId(ReservePro.Inputs.UltimateClaims);
        }

        #endregion Mapping


        #endregion

        #region Serialization, Setting, Resizing Interfaces
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            SubObjectIDs = new[] { "ultimate claims", "ultimate losses" };
        }

        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }
        #endregion

        #region Calculation Methods
        /// <summary>
        /// Needs ObjectManager.ProjectStructure to be non-null.
        /// </summary>
        private void CalcTotals()
        {
            Col1Total = ObjectManager.ProjectStructure.LiveCalculations.Sum(Col1Data);
            Col2Total = ObjectManager.ProjectStructure.LiveCalculations.Sum(Col2Data);
        }
        public void UpdateSource()
        {
            UpdateDependantObjects();
        }
        /// <summary>
        /// Refreshes the totals, then announces only the totals.
        /// </summary>
        public void UpdateDependantObjects()
        {
            CalcTotals();

            // Notify Totals updated
            Resync(() => Col1Total);
            Resync(() => Col2Total);
        }
        /// <summary>
        /// Refreshes the totals, then announces each column with its total.
        /// </summary>
        public void ResyncRPColumns()
        {
            CalcTotals();

            // Notify Columns Updated
            Resync(() => Col1Data);
            Resync(() => Col1Total);

            Resync(() => Col2Data);
            Resync(() => Col2Total);
        }
        public override eDataObjectType GetObjectExportID()
        {
            return eDataObjectType.UltimateClaimsAndLosses;
        }

        protected override eDataObjectType _ExportID => eDataObjectType.UltimateClaimsAndLosses;
        
        /// <summary>
        /// Only reads data when isLoading is true, and both columns are passed an empty key.
        /// </summary>
        public override void Serialize(Serializer s, bool isLoading)
        {
            // Serialize any data that is part of this class
            if (isLoading)
            {
                s.Serialize(() => Col1Data, "");
                s.Serialize(() => Col2Data, "");
            }
        }

        /// <summary>
        /// Returns true at once when no service types are given. Otherwise only the Hayne severity
        /// types trigger the claim-count check against paid losses.
        /// </summary>
        public override bool ValidateData(DataValidation.ModelClass ForClass = DataValidation.ModelClass.All, params DataValidation.ModelExecutionTypes[] ForServiceType)
        {
            bool isValid = true;

            if (ForServiceType == null || ForServiceType.Length == 0)
                return isValid;

            Func<DataValidation.ModelExecutionTypes, bool> HaynerFreqCheck = 
                (met) => met == DataValidation.ModelExecutionTypes.HayneMLE_IncServerityBS ||
                met == DataValidation.ModelExecutionTypes.HayneMLE_IncServerityCC ||
                met == DataValidation.ModelExecutionTypes.HayneMLE_IncServerityCL ||
                met == DataValidation.ModelExecutionTypes.HayneMLE_IncServerityHC;

            if (ForServiceType.Any(HaynerFreqCheck))
            {
                Triangle PaidLossCumulativeTriangle =
                    (Triangle)SegmentOwner.FindObjectFromExportID(eDataObjectType.Paid_Loss_Cumulative);

                var cumPaidLossTriangleRowContainsValue =
                    PaidLossCumulativeTriangle.AnyRowsWhereDataPart(cell => !Double.IsNaN(cell));
                // Fails when claim counts have no user input, or when the row counts match and any
                // row with a non-NaN paid loss has a claim count that is not positive (NaN
                // included). Example: paid rows [true, true] with counts [3, 0] fail at row 1.
                if (!Col1Data.ContainsUserInput() || 
                    (cumPaidLossTriangleRowContainsValue.Length == Col1Data.Length && 
                    Enumerable.Range(0, Col1Data.Length).Any(i => cumPaidLossTriangleRowContainsValue[i] && !(Col1Data[i] > 0))))
                {
                    isValid = false;
                    foreach (DataValidation.ModelExecutionTypes met in ForServiceType.Where(HaynerFreqCheck))
                        Validation.AddItem(Validation.FullNameMap[met],
                            SegmentOwner.Name,
                            "Ultimate Claims",
                            " Values in Ultimate Claims table should be greater than zero, where there are entries in corresponding rows in Paid Loss triangle",
                            this, -1);
                }
            }

            return isValid;
        }

        #endregion

        #region Calculation Methods

        /// <summary>
        /// Totals are recomputed on every call, whatever the dirty flag says, before the base runs.
        /// </summary>
        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            CalcTotals();
            return base.ReCalculate(OverrideDirtyFlag);
        }

        #endregion

        #region Public API Methods

        #region GetObjectData

        /// <summary>
        /// Builds an n-by-2 matrix, with n taken from Col1Data's length.
        /// </summary>
        public override object[,] GetObjectData()
        {
            return Col1Data.Length.N_MultipleColToMatrix(Col1Data, Col2Data)
                .MatrixFromTtoObjectMatrix();
        }

        #endregion GetObjectData

        #region SetObjectData

        public override bool SetObjectData(object[,] Values)
        {
            Col1Data = NovusShapeConversions.N_FromMatrixToMultipleCol(0, Values);
            Col2Data = NovusShapeConversions.N_FromMatrixToMultipleCol(1, Values);

            return true;
        }

        #endregion SetObjectData

        #region GetSubObjectIDs

        public override string[] GetSubObjectIDs()
        {
            return SubObjectIDs;
        }

        #endregion GetSubObjectIDs

        #region GetSubObjectValue

        /// <summary>
        /// Matching ignores case. An unknown id is reported along with the valid list, and the
        /// method returns null.
        /// </summary>
        public override object[,] GetSubObjectValue(string SubobjectID)
        {
            if (SubObjectIDs.Any(s => s.Equals(SubobjectID, StringComparison.OrdinalIgnoreCase)))
            {
                if (string.Compare(SubObjectIDs[0], SubobjectID, true) == 0)
                    return Col1Data.N_ToMatrix().MatrixFromTtoObjectMatrix();
                if (string.Compare(SubObjectIDs[1], SubobjectID, true) == 0)
                    return Col2Data.N_ToMatrix().MatrixFromTtoObjectMatrix();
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

        /// <summary>
        /// The id is lower-cased for the exact Contains check against the lower-case ids, and the
        /// values are flattened to a double row vector before assignment. An unknown id is reported
        /// and false is returned.
        /// </summary>
        public override bool SetSubObjectValue(string SubobjectID, object[,] Values)
        {
            SubobjectID = SubobjectID.ToLower();
            if (SubObjectIDs.Contains(SubobjectID))
            {
                double[] vals = Values.N_ToZeroBasedMatrix().N_ToRowVector().FromObjectVector();
                if (string.Compare(SubObjectIDs[0], SubobjectID, true) == 0)
                    Col1Data = vals;
                else if (string.Compare(SubObjectIDs[1], SubobjectID, true) == 0)
                    Col2Data = vals;
            }
            else
            {
                string sError = Title + " - SetSubObjectValue - API call was given the value '" + SubobjectID + "' but should be an item from the list:";
                foreach (string s in SubObjectIDs)
                    sError += " " + s;
                ErrorHandler.Report(sError);
                return false;
            }

            return true;
        }
        #endregion SetSubObjectValue

        #endregion Public API Methods
    }
}
