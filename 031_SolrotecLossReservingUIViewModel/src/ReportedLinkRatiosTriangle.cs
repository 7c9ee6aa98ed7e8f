/*
 * Derives age-to-age ratios from a cumulative reported claims triangle, along with a five-row
 * volume-weighted average matrix, its labels, and averages to ultimate. SetToDefaultValues sizes
 * these as NaN-filled arrays from the project structure. ReCalculate and RecalculateSoftly use the
 * cumulative triangle passed to the constructor, or look it up by export id under the segment
 * owner. They then recompute all four results through LiveCalculations. The hard path runs only
 * when dirty or forced and not from automation, and it ends with Invalidate. The soft path has
 * neither check and resyncs each property instead.
 */
using System.Linq.Expressions;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using JetBrains.Annotations;
using Solrotec.LossReserving;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class ReportedLinkRatiosTriangle : Triangle
    {
        /// <summary>
        /// Cached once found. The export-id lookup repeats only while this is still null.
        /// </summary>
        private CumReportedClaimsTriangle CumReportedClaimsInstance;

        /// <summary>
        /// Buffer1 to Buffer4 are refilled with NaN by SetPadding, sized to NumDevPeriods, on every
        /// hard recalculation.
        /// </summary>
        public double[] Buffer1 { get; set; }
        public double[,] Buffer2 { get; set; }
        public double[] Buffer3 { get; set; }
        public double[] Buffer4 { get; set; }

        public double[,] VolWtdAverage { get; private set; }

        public string[,] VolWtdAverageLabels { get; private set; }

        public double[] VolWtdAverageToUlt { get; private set; }

        public string AverageHdr { get; private set; }

        public string AverageHdr2 { get; private set; }

        /// <summary>
        /// No cumulative triangle is given here, so the first recalculation looks it up.
        /// </summary>
        public ReportedLinkRatiosTriangle([NotNull] Segment theMyLOB)
            : base(theMyLOB, _ => { })
        {
            SetToDefaultValues();
        }

        public ReportedLinkRatiosTriangle([NotNull] Segment theMyLOB, CumReportedClaimsTriangle _cumulative)
            : base(theMyLOB, _ => { })
        {
            CumReportedClaimsInstance = _cumulative;
            SetToDefaultValues();
        }

        protected override eDataObjectType _ExportID { get { return eDataObjectType.Reported_Claims_AgeToAge; } }

        private void SetPadding(int Size)
        {
            Buffer1 = SyvaLio.NovusShapeConversions.N_NewVector<double>(Size, double.NaN);
            // Unlike the other buffers, Buffer2 is a Size by 1 matrix.
            Buffer2 = SyvaLio.NovusShapeConversions.N_NewMatrix<double>(Size, 1, double.NaN);
            Buffer3 = SyvaLio.NovusShapeConversions.N_NewVector<double>(Size, double.NaN);
            Buffer4 = SyvaLio.NovusShapeConversions.N_NewVector<double>(Size, double.NaN);
        }

        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();

            AverageHdr = "Averages - Paid Loss";
            AverageHdr2 = "  Volume Wtd";

            // Without a project structure, the arrays keep whatever values they held before.
            if (ObjectManager.ProjectStructure != null)
            {
                // One less than each period count. For example, 10 exposure and 10 development
                // periods give a 9 by 9 NaN matrix.
                DataPart = SyvaLio.NovusTypeConversions.MatrixSetToDefaultValues<double>(double.NaN, ObjectManager.ProjectStructure.NumExpPeriods - 1, ObjectManager.ProjectStructure.NumDevPeriods - 1);

                SetPadding(ObjectManager.ProjectStructure.NumDevPeriods);

                VolWtdAverage = SyvaLio.NovusShapeConversions.N_NewMatrix<double>(5, ObjectManager.ProjectStructure.NumDevPeriods, double.NaN);
                VolWtdAverageToUlt = SyvaLio.NovusShapeConversions.N_NewVector<double>(ObjectManager.ProjectStructure.NumDevPeriods, double.NaN);
                VolWtdAverageLabels = SyvaLio.NovusShapeConversions.N_ToColumnVector<string>(ObjectManager.ProjectStructure.LiveCalculations.VolWtdLabelsProcessor());
            }
        }

        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            if (NeedsCalculating || OverrideDirtyFlag)
            {
                if (ObjectManager.ProjectStructure != null)
                {
                    SetPadding(ObjectManager.ProjectStructure.NumDevPeriods);

                    // Falls back to an empty owner id when the table has no segment owner.
                    var SegmentOwner = this.SegmentOwner == null ? string.Empty : this.SegmentOwnerID;
                    if (CumReportedClaimsInstance == null)
                    {
                        CumReportedClaimsInstance = this.ObjectManager.FindObjectFromExportId(SegmentOwner, eDataObjectType.Reported_Claims_Cumulative) as CumReportedClaimsTriangle;
                    }
                    // When the automation flag is set, the stored results are left unchanged, but
                    // base ReCalculate still runs below.
                    if (CumReportedClaimsInstance != null && Solrotec.LossReserving.UI.ViewModel.ObjectManager.isFromAutomation == false)
                    {
                        DataPart = ObjectManager.ProjectStructure.LiveCalculations.LinkRatiosProcessor(CumReportedClaimsInstance.DataPart, false);

                        VolWtdAverage = ObjectManager.ProjectStructure.LiveCalculations.VolWtdMatrixProcessor(CumReportedClaimsInstance.DataPart, double.NaN);
                        VolWtdAverageLabels = SyvaLio.NovusShapeConversions.N_ToColumnVector<string>(ObjectManager.ProjectStructure.LiveCalculations.VolWtdLabelsProcessor());
                        VolWtdAverageToUlt = ObjectManager.ProjectStructure.LiveCalculations.AveLinkRatioProcessor(CumReportedClaimsInstance.DataPart, false);
                        // Called only after all four results have been replaced.
                        Invalidate();
                    }
                }
            }

            // Delegates to the base class with the same flag, whether or not anything was
            // recomputed here.
            return base.ReCalculate(OverrideDirtyFlag);
            }

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Defaults are restored before the base class removes its own data.
            SetToDefaultValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        /// <summary>
        /// Recomputes unconditionally, ignoring both the dirty flag and the automation flag.
        /// </summary>
        protected override void RecalculateSoftly()
        {
            if (this.ObjectManager.ProjectStructure != null)
            {

                var SegmentOwner = this.SegmentOwner == null ? string.Empty : this.SegmentOwnerID;
                if (CumReportedClaimsInstance == null)
                {
                    CumReportedClaimsInstance = this.ObjectManager.FindObjectFromExportId(SegmentOwner, eDataObjectType.Reported_Claims_Cumulative) as CumReportedClaimsTriangle;
                }
                if (CumReportedClaimsInstance != null)
                {
                    DataPart = this.ObjectManager.ProjectStructure.LiveCalculations.LinkRatiosProcessor(CumReportedClaimsInstance.DataPart, false);

                    VolWtdAverage = ObjectManager.ProjectStructure.LiveCalculations.VolWtdMatrixProcessor(CumReportedClaimsInstance.DataPart, double.NaN);
                    VolWtdAverageLabels = SyvaLio.NovusShapeConversions.N_ToColumnVector<string>(ObjectManager.ProjectStructure.LiveCalculations.VolWtdLabelsProcessor());
                    VolWtdAverageToUlt = ObjectManager.ProjectStructure.LiveCalculations.AveLinkRatioProcessor(CumReportedClaimsInstance.DataPart, false);

                    // Each recomputed property is resynced separately, so any view bound to it
                    // picks up the new array.
                    VMBase.Resync(() => this.DataPart);
                    VMBase.Resync(() => this.VolWtdAverage);
                    VMBase.Resync(() => this.VolWtdAverageLabels);
                    VMBase.Resync(() => this.VolWtdAverageToUlt);
                }
            }
        }
    }
}
