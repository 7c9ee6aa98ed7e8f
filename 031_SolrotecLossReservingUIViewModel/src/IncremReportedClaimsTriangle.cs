/*
 * Holds incremental reported claim counts for one segment, derived from the segment's cumulative
 * reported claims triangle by LiveCalculations.DeCum_Tri. The cumulative triangle is either passed
 * in or found lazily by export ID, and both recalculation paths overwrite DataPart with the
 * derived matrix when it and the project structure are available.
 */
using System;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class IncremReportedClaimsTriangle : Triangle
    {
        public IncremReportedClaimsTriangle(Segment segment)
            : base(segment, t => { })
        {
            SetToDefaultValues();
        }
        public IncremReportedClaimsTriangle(Segment segment, CumReportedClaimsTriangle _cumulative)
            : base(segment, t => { })
        {
            CumReportedClaimsInstance = _cumulative;
            SetToDefaultValues();
        }

        /// <summary>
        /// Null until supplied or found; a failed lookup is retried on each recalculation.
        /// </summary>
        private CumReportedClaimsTriangle CumReportedClaimsInstance;

        #region Active Object Methods

        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            // Without a project structure DataPart is left as the base call set it; otherwise it
            // becomes a NaN-filled matrix of NumExpPeriods by NumDevPeriods.
            if (ObjectManager.ProjectStructure != null)
                DataPart = NovusTypeConversions.MatrixSetToDefaultValues<double>(double.NaN, ObjectManager.ProjectStructure.NumExpPeriods, ObjectManager.ProjectStructure.NumDevPeriods);
        }

        protected override eDataObjectType _ExportID => eDataObjectType.Reported_Claims_Incremental;

        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            // Derives data only when dirty or forced, and never during an automation run, so
            // DataPart set by automation survives; base.ReCalculate runs in every case.
            if (NeedsCalculating || OverrideDirtyFlag)
            {
                //Not optimal but for now need to protect ex post triangles from being overwritten with new predictions in a python run.
                if (!ObjectManager.isFromAutomation)
                {
                    if (CumReportedClaimsInstance == null)
                        CumReportedClaimsInstance = SegmentOwner.FindObjectFromExportID(eDataObjectType.Reported_Claims_Cumulative) as CumReportedClaimsTriangle;
                    if (CumReportedClaimsInstance != null && ObjectManager.ProjectStructure != null)
                    {
                        DataPart = ObjectManager.ProjectStructure.LiveCalculations.DeCum_Tri(CumReportedClaimsInstance.DataPart);
                        Invalidate();
                    }
                }
            }

            return base.ReCalculate(OverrideDirtyFlag);
        }

        protected override void RecalculateSoftly()
        {
            if (CumReportedClaimsInstance == null)
                CumReportedClaimsInstance = SegmentOwner.FindObjectFromExportID(eDataObjectType.Reported_Claims_Cumulative) as CumReportedClaimsTriangle;
            // Unlike ReCalculate, this path checks neither dirty state nor automation, and calls
            // Resync on DataPart instead of Invalidate.
            if (CumReportedClaimsInstance != null && ObjectManager.ProjectStructure != null)
            {
                DataPart = ObjectManager.ProjectStructure.LiveCalculations.DeCum_Tri(CumReportedClaimsInstance.DataPart);
                Resync(() => DataPart);
            }
        }

        #endregion

        #region Active Object Properties

        protected override string InternalTitle => "Incremental Reported Claim Count Data";

        #endregion
    }
}
