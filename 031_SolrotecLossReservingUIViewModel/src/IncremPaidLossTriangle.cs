/*
 * Holds one segment's incremental paid triangle, derived from the segment's cumulative paid
 * triangle through LiveCalculations.DeCum_Tri. The cumulative source comes from the constructor or
 * from a lazy ObjectManager lookup by segment and export ID. ReCalculate derives DataPart only
 * when dirty or forced and not in automation, then invalidates. RecalculateSoftly derives it
 * unconditionally and resyncs it. Both the model-input and project key/value paths write the
 * matrix under "PAID_INCREM_TRI", and LoadFromProjectKVPs reads it back from there.
 */
using SyvaLio;
using Belnevan.Client.Common;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Disposables;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class IncremPaidLossTriangle : Triangle
    {
        /// <summary>
        /// Set by the two-argument constructor or found on first recalculation; while it is null,
        /// recalculation leaves DataPart unchanged.
        /// </summary>
        private CumPaidLossTriangle CumPaidLossInstance;

        protected override string InternalTitle
        {
            get { return "Incremental Paid Loss Data"; }
        }

        public IncremPaidLossTriangle() : base()
        {
        }

        public IncremPaidLossTriangle(Segment theMyLOB) : base(theMyLOB, (t) => t.ClassifyAsPaid())
        {
            SetToDefaultValues();
        }

        /// <summary>
        /// Storing the cumulative triangle up front means recalculation need not search
        /// ObjectManager for it.
        /// </summary>
        public IncremPaidLossTriangle(Segment theMyLOB, CumPaidLossTriangle _cumulative) :
            base(theMyLOB, (t) => t.ClassifyAsPaid())
        {
            CumPaidLossInstance = _cumulative;
            SetToDefaultValues();
        }

        public void UpdateSource()
        {
        }

        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.Paid_Loss_Incremental; }
        }

        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            // Without a project structure, the NaN reset is skipped and the base defaults stand.
            if (ObjectManager.ProjectStructure != null)
            {
                // Creates an exposure-by-development matrix of NaN; for example, 12 and 12 periods
                // give 144 NaN cells.
                DataPart = NovusTypeConversions.MatrixSetToDefaultValues<double>(double.NaN, ObjectManager.ProjectStructure.NumExpPeriods, ObjectManager.ProjectStructure.NumDevPeriods);
            }
        }
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string myKey = null;
            string myValue = null;
            myKey = Utilities.CreateLOBPrefix(SegmentIndex) + "PAID_INCREM_TRI";
            // Wrapping DataPart in a one-element array satisfies NN_ToMatrixString, which converts
            // a set of matrices.
            myValue = CalsavexMatlabFormatConversions.NN_ToMatrixString<double>(new double[][,] { DataPart });
            KVPInfo.AddOrUpdate(myKey, myValue);
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // The reshape happens first so the base resize sees the new dimensions, and new cells
            // start as NaN.
            DataPart = DataPart.N_ReDim(NumberExposures, NumberDevelopmentPeriods, double.NaN, rowOffset);
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }
        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            // Skips the derivation when the triangle is neither dirty nor forced, yet always
            // reaches base.ReCalculate.
            if (NeedsCalculating || OverrideDirtyFlag)
            {
                // In automation DataPart keeps its loaded values rather than being rebuilt from
                // the cumulative triangle.
                if (!ObjectManager.isFromAutomation)
                {
                    if (CumPaidLossInstance == null)
                    {
                        CumPaidLossInstance = ObjectManager.FindObjectFromExportID(SegmentOwnerID, eDataObjectType.Paid_Loss_Cumulative.ToString()) as CumPaidLossTriangle;
                    }
                    if (CumPaidLossInstance != null && ObjectManager.ProjectStructure != null)
                    {
                        // Replaces DataPart with DeCum_Tri of the cumulative matrix and calls
                        // Invalidate after the replacement.
                        DataPart = ObjectManager.ProjectStructure.LiveCalculations.DeCum_Tri(CumPaidLossInstance.DataPart);
                        Invalidate();
                    }
                }
            }

            return base.ReCalculate(OverrideDirtyFlag);
        }

        public override bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project saves share the model-input key, so LoadFromProjectKVPs finds the same
            // entry.
            return this.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string myKey = null;
            string myValue = null;
            myKey = Utilities.CreateLOBPrefix(SegmentIndex) + "PAID_INCREM_TRI";
            // A missing key yields an empty string to parse instead of a dictionary exception.
            myValue = KVPInfo.ContainsKey(myKey) ? KVPInfo[myKey] : string.Empty;
            DataPart = myValue.DoubleMatrixFromString();
            return base.LoadFromProjectKVPs(KVPInfo, SegmentIndex);
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Used for both reading and writing, since no isLoading check applies.
            serializer.Serialize<double>(() => DataPart, "PAID_INCREM_TRI");
        }

        /// <summary>
        /// Rebuilds DataPart from the cumulative triangle with no dirty or automation checks, then
        /// resyncs it instead of invalidating.
        /// </summary>
        protected override void RecalculateSoftly()
        {
            if (CumPaidLossInstance == null)
            {
                CumPaidLossInstance = ObjectManager.FindObjectFromExportID(SegmentOwnerID, eDataObjectType.Paid_Loss_Cumulative.ToString()) as CumPaidLossTriangle;
            }
            if (CumPaidLossInstance != null && ObjectManager.ProjectStructure != null)
            {
                DataPart = ObjectManager.ProjectStructure.LiveCalculations.DeCum_Tri(CumPaidLossInstance.DataPart);
                VMBase.Resync<double>(() => DataPart);
            }
        }
    }
}
