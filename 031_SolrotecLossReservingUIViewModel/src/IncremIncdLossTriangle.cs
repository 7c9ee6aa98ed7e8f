/*
 * Holds one segment's incremental incurred triangle, computed from the cumulative incurred
 * triangle rather than entered directly. ReCalculate and RecalculateSoftly both find the
 * cumulative triangle lazily through ObjectManager and replace DataPart with
 * LiveCalculations.DeCum_Tri of its matrix. ReCalculate runs only when the triangle is dirty or
 * forced and not from automation, and then calls Invalidate. The soft path has no such guards and
 * resyncs the bound DataPart instead. Defaults and resizing fill cells with NaN, and the matrix is
 * stored under "INCD_INCREM_TRI".
 */
using SyvaLio;
using Belnevan.Client.Common;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Disposables;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class IncremIncdLossTriangle : Triangle
    {
        /// <summary>
        /// The cumulative source, supplied by the two-argument constructor or found later by
        /// segment and export ID.
        /// </summary>
        private CumIncdLossTriangle CumIncdLossInstance;

        protected override string InternalTitle
        {
            get { return "Incremental Incurred Loss Data"; }
        }

        public IncremIncdLossTriangle() : base()
        {
        }

        /// <summary>
        /// The incurred classifier is passed here, as in the constructor below.
        /// </summary>
        public IncremIncdLossTriangle(Segment theMyLOB) : base(theMyLOB, (t) => t.ClassifyAsIncd())
        {
            SetToDefaultValues();
        }

        /// <summary>
        /// Caching the given cumulative triangle lets recalculation skip the ObjectManager lookup.
        /// </summary>
        public IncremIncdLossTriangle(Segment theMyLOB, CumIncdLossTriangle _cumulative) :
            base(theMyLOB, (t) => t.ClassifyAsIncd())
        {
            CumIncdLossInstance = _cumulative;
            SetToDefaultValues();
        }

        public void UpdateSource()
        {
        }

        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.Incd_Loss_Incremental; }
        }

        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            // Without a project structure the period counts are unknown, so DataPart keeps
            // whatever the base defaults left.
            if (ObjectManager.ProjectStructure != null)
            {
                // Builds a NumExpPeriods by NumDevPeriods matrix of NaN; for example, 8 and 8
                // gives an 8x8 grid with every cell NaN.
                DataPart = NovusTypeConversions.MatrixSetToDefaultValues<double>(double.NaN, ObjectManager.ProjectStructure.NumExpPeriods, ObjectManager.ProjectStructure.NumDevPeriods);
            }
        }
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string myKey = null;
            string myValue = null;
            myKey = Utilities.CreateLOBPrefix(SegmentIndex) + "INCD_INCREM_TRI";
            // The matrix is wrapped as a one-element array of 2D matrices because
            // NN_ToMatrixString takes a set of matrices.
            myValue = CalsavexMatlabFormatConversions.NN_ToMatrixString<double>(new double[][,] { DataPart });
            KVPInfo.AddOrUpdate(myKey, myValue);
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // DataPart is reshaped before the base resize, and any added cells are NaN.
            DataPart = DataPart.N_ReDim(NumberExposures, NumberDevelopmentPeriods, double.NaN, rowOffset);
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }
        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            // With no dirty state and no override, DataPart is left alone, but base.ReCalculate
            // still runs on every path.
            if (NeedsCalculating || OverrideDirtyFlag)
            {
                // Automated runs keep DataPart as loaded instead of deriving it again.
                if (!ObjectManager.isFromAutomation)
                {
                    if (CumIncdLossInstance == null)
                    {
                        CumIncdLossInstance = ObjectManager.FindObjectFromExportID(SegmentOwnerID, eDataObjectType.Incd_Loss_Cumulative.ToString()) as CumIncdLossTriangle;
                    }
                    if (CumIncdLossInstance != null && ObjectManager.ProjectStructure != null)
                    {
                        DataPart = ObjectManager.ProjectStructure.LiveCalculations.DeCum_Tri(CumIncdLossInstance.DataPart);
                        // Invalidate follows the assignment, so the new values are what get
                        // reported as changed.
                        Invalidate();
                    }
                }
            }

            return base.ReCalculate(OverrideDirtyFlag);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string myKey = null;
            string myValue = null;
            myKey = Utilities.CreateLOBPrefix(SegmentIndex) + "INCD_INCREM_TRI";
            myValue = KVPInfo.ContainsKey(myKey) ? KVPInfo[myKey] : string.Empty;
            DataPart = myValue.DoubleMatrixFromString();
            return base.LoadFromProjectKVPs(KVPInfo, SegmentIndex);
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Unlike the cumulative triangle, this runs for both loading and saving.
            serializer.Serialize<double>(() => DataPart, "INCD_INCREM_TRI");
        }

        /// <summary>
        /// Derives the data without checking NeedsCalculating or automation, and pushes it with
        /// Resync rather than Invalidate.
        /// </summary>
        protected override void RecalculateSoftly()
        {
            if (CumIncdLossInstance == null)
            {
                CumIncdLossInstance = ObjectManager.FindObjectFromExportID(SegmentOwnerID, eDataObjectType.Incd_Loss_Cumulative.ToString()) as CumIncdLossTriangle;
            }
            if (CumIncdLossInstance != null && ObjectManager.ProjectStructure != null)
            {
                DataPart = ObjectManager.ProjectStructure.LiveCalculations.DeCum_Tri(CumIncdLossInstance.DataPart);
                VMBase.Resync<double>(() => DataPart);
            }
        }
    }
}
