/*
 * Declares an empty table library view model and a container that builds one set of data tables
 * for a segment. The segment-taking constructor creates each table against that segment.
 * SetMapping then forwards one mapper to five of those tables.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    public class TableLibrary : ViewModel
    {
        public TableLibrary() { }
    }

    public class Data
    {
        // Data containers
        public NonUIElements NonUIElementContainer { get; set; }
        public Segment MyLOB { get; set; }
        public PaidData PaidData { get; set; }
        public IncurredData IncurredData { get; set; }
        public ExposureTable Exposures { get; set; }
        public CumReportedClaimsTriangle ReportedClaims { get; set; }

        public IncremReportedClaimsTriangle IncReportedClaims { get; set; }
        public ReportedLinkRatiosTriangle ReportedLinkRatios { get; set; }
        public ClosedClaimsTriangle ClosedClaims { get; set; }

        public UltimateClaimsAndLosses UltimateClaimsAndLosses { get; set; }

        public Data() { }

        public Data(Segment _MyLOB)
        {
            MyLOB = _MyLOB;
            NonUIElementContainer = new NonUIElements(MyLOB);
            PaidData = new PaidData(MyLOB);
            IncurredData = new IncurredData(MyLOB);
            Exposures = new ExposureTable(MyLOB);
            // Created before the incremental and link-ratio triangles because both take it as
            // input; creating it later would hand them null.
            ReportedClaims = new CumReportedClaimsTriangle(MyLOB);
            IncReportedClaims = new IncremReportedClaimsTriangle(MyLOB, ReportedClaims);
            ReportedLinkRatios = new ReportedLinkRatiosTriangle(MyLOB, ReportedClaims);
            ClosedClaims = new ClosedClaimsTriangle(MyLOB);
            UltimateClaimsAndLosses = new UltimateClaimsAndLosses(MyLOB);
        }

        public void SetMapping(UI.ViewModel.Model.StochasticTableMapper tm)
        {
            // A null mapper changes no table; otherwise the tables must already exist, as the
            // segment-taking constructor sets them.
            if (tm == null) return;
            PaidData.SetMapping(tm);
            IncurredData.SetMapping(tm);
            Exposures.SetMapping(tm);
            ReportedClaims.SetMapping(tm);
            UltimateClaimsAndLosses.SetMapping(tm);
        }
    }
}
