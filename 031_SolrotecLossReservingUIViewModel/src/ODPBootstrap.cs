/*
 * Collects the input tables, option tables, graphs and result tables of a bootstrap model for one
 * segment, and builds all of them in the Segment constructor. Paid tables, incurred tables and
 * summary tables live in three generated data sets. Most table properties just forward into those
 * sets by classification and method, so they only work after that constructor has filled Paid,
 * Incd and Summary. The class also supplies the title text that IUnpaidGraphProvider requires.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    public class ODPBootstrap : Table, IUnpaidGraphProvider
    {

        /// <summary>
        /// The two input link-ratio triangles are the only tables whose init delegate does
        /// anything: it calls ClassifyAsPaid or ClassifyAsIncd on the new table. Every other table
        /// gets a no-op delegate.
        /// </summary>
        public PaidLinkRatios PaidLinkRatios { get; private set; }
        public IncdLinkRatios IncdLinkRatios { get; private set; }
        public ModelOptions ModelOptions { get; set; }
        public ModelWeights ModelWts { get; set; }
        public SummaryDeterministicTable SummaryDTable { get; set; }
        public SummaryResultsByModel SummaryResultsByMod { get; private set; }

        /// <summary>
        /// Reads false when SummaryDTable is null, and a set is silently dropped in that case. The
        /// flag is stored only as SummaryDTable.EnableShiftDist.
        /// </summary>
        public bool EnableShiftedDistribution
        {
            get { return SummaryDTable != null && SummaryDTable.EnableShiftDist; }
            set { if (SummaryDTable != null) SummaryDTable.EnableShiftDist = value; }
        }

        //Deterministic Projections
        public DeterministicCalculations PaidCL_DeterministicTable { get { return Paid.CL.DeterministicTable; } }
        /// <summary>
        /// Each forwarding getter goes through Paid or Incd, then the CL, BF or CC method set, and
        /// reads the table again on every call. Nothing is cached here, so a table replaced inside
        /// the data set shows up at once.
        /// </summary>
        public DeterministicCalculations IncdCL_DeterministicTable { get { return Incd.CL.DeterministicTable; } }
        public DeterministicCalculations PaidBF_DeterministicTable { get { return Paid.BF.DeterministicTable; } }
        public DeterministicCalculations IncdBF_DeterministicTable { get { return Incd.BF.DeterministicTable; } }
        public DeterministicCalculations PaidCC_DeterministicTable { get { return Paid.CC.DeterministicTable; } }
        public DeterministicCalculations IncdCC_DeterministicTable { get { return Incd.CC.DeterministicTable; } }

        //Unpaid Tables
        public UnpaidTable PaidCL_UnpaidTable { get { return Paid.CL.UnpaidTable; } }
        public UnpaidTable IncdCL_UnpaidTable { get { return Incd.CL.UnpaidTable; } }
        public UnpaidTable PaidBF_UnpaidTable { get { return Paid.BF.UnpaidTable; } }
        public UnpaidTable IncdBF_UnpaidTable { get { return Incd.BF.UnpaidTable; } }
        public UnpaidTable PaidCC_UnpaidTable { get { return Paid.CC.UnpaidTable; } }
        public UnpaidTable IncdCC_UnpaidTable { get { return Incd.CC.UnpaidTable; } }
        /// <summary>
        /// The SummaryRes tables come straight from the Summary method set, with no Paid or Incd
        /// level in between.
        /// </summary>
        public UnpaidTable SummaryRes_UnpaidTable { get { return Summary.UnpaidTable; } }        

        //CDR Tables
        public CDRTable PaidCL_CDRTable { get { return Paid.CL.CDRTable; } }
        public CDRTable IncdCL_CDRTable { get { return Incd.CL.CDRTable; } }
        public CDRTable PaidBF_CDRTable { get { return Paid.BF.CDRTable; } }
        public CDRTable IncdBF_CDRTable { get { return Incd.BF.CDRTable; } }
        public CDRTable PaidCC_CDRTable { get { return Paid.CC.CDRTable; } }
        public CDRTable IncdCC_CDRTable { get { return Incd.CC.CDRTable; } }
        public CDRTable SummaryRes_CDRTable { get { return Summary.CDRTable; } }

        //Loss Ratio Tables
        public LossRatioTable PaidCL_LossRatioTable { get { return Paid.CL.LossRatioTable; } }
        public LossRatioTable IncdCL_LossRatioTable { get { return Incd.CL.LossRatioTable; } }
        public LossRatioTable PaidBF_LossRatioTable { get { return Paid.BF.LossRatioTable; } }
        public LossRatioTable IncdBF_LossRatioTable { get { return Incd.BF.LossRatioTable; } }
        public LossRatioTable PaidCC_LossRatioTable { get { return Paid.CC.LossRatioTable; } }
        public LossRatioTable IncdCC_LossRatioTable { get { return Incd.CC.LossRatioTable; } }
        public LossRatioTable SummaryRes_LossRatioTable { get { return Summary.LossRatioTable; } }

        //Incrementals By Period Of Interest Tables
        public IncrementalsTriangle PaidCL_IncrementalsTriangle { get { return Paid.CL.IncrementalsTriangle; } }
        public IncrementalsTriangle IncdCL_IncrementalsTriangle { get { return Incd.CL.IncrementalsTriangle; } }
        public IncrementalsTriangle PaidBF_IncrementalsTriangle { get { return Paid.BF.IncrementalsTriangle; } }
        public IncrementalsTriangle IncdBF_IncrementalsTriangle { get { return Incd.BF.IncrementalsTriangle; } }
        public IncrementalsTriangle PaidCC_IncrementalsTriangle { get { return Paid.CC.IncrementalsTriangle; } }
        public IncrementalsTriangle IncdCC_IncrementalsTriangle { get { return Incd.CC.IncrementalsTriangle; } }
        public IncrementalsTriangle SummaryRes_IncrementalsTriangle { get { return Summary.IncrementalsTriangle; } }

        //Cash Flow Tables
        public CashFlow PaidCL_CashFlow { get { return Paid.CL.CashFlow; } }
        public CashFlow IncdCL_CashFlow { get { return Incd.CL.CashFlow; } }
        public CashFlow PaidBF_CashFlow { get { return Paid.BF.CashFlow; } }
        public CashFlow IncdBF_CashFlow { get { return Incd.BF.CashFlow; } }
        public CashFlow PaidCC_CashFlow { get { return Paid.CC.CashFlow; } }
        public CashFlow IncdCC_CashFlow { get { return Incd.CC.CashFlow; } }
        public CashFlow SummaryRes_CashFlow { get { return Summary.CashFlow; } }

        //RunOff Tables
        public RunOff PaidCL_RunOff { get { return Paid.CL.RunOff; } }
        public RunOff IncdCL_RunOff { get { return Incd.CL.RunOff; } }
        public RunOff PaidBF_RunOff { get { return Paid.BF.RunOff; } }
        public RunOff IncdBF_RunOff { get { return Incd.BF.RunOff; } }
        public RunOff PaidCC_RunOff { get { return Paid.CC.RunOff; } }
        public RunOff IncdCC_RunOff { get { return Incd.CC.RunOff; } }
        public RunOff SummaryRes_RunOff { get { return Summary.RunOff; } }               

        //Paid Specific Tables
        public ExtrapolationTable Paid_ExtrapolationTable { get { return Paid.ExtrapolationTable; } }
        /// <summary>
        /// From here down, the extrapolation, tail factor and model fitting tables hang off the
        /// classification data set itself, not off one of its methods.
        /// </summary>
        public ExtrapolationTable Incd_ExtrapolationTable { get { return Incd.ExtrapolationTable; } }
        public TailFactorsTable Paid_TailFactorsTable { get { return Paid.TailFactorsTable; } }
        public TailFactorsTable Incd_TailFactorsTable { get { return Incd.TailFactorsTable; } }
        public TailFactor Paid_TailFactorOptions { get { return Paid.TailFactorOptions; } }
        public TailFactor Incd_TailFactorOptions { get { return Incd.TailFactorOptions; } }


        //Model Fitting Tables
        public OutlierTable Paid_OutlierTable { get { return Paid.OutlierTable; } }
        public OutlierTable Incd_OutlierTable { get { return Incd.OutlierTable; } }
        public ActualVsExpectedTriangle Paid_ActualVsExpectedTriangle { get { return Paid.ActualVsExpectedTriangle; } }
        public ActualVsExpectedTriangle Incd_ActualVsExpectedTriangle { get { return Incd.ActualVsExpectedTriangle; } }
        public FitStatistics Paid_FitStatistics { get { return Paid.FitStatistics; } }
        public FitStatistics Incd_FitStatistics { get { return Incd.FitStatistics; } }
        /// <summary>
        /// These two hetero-adjusted residual getters have no access modifier, so they are private
        /// and cannot be reached from outside the class, unlike their neighbours.
        /// </summary>
        HeteroAdjustedResidualsTriangle Paid_HeteroAdjustedResidualsTriangle { get { return Paid.HeteroAdjustedResidualsTriangle; } }
        HeteroAdjustedResidualsTriangle Incd_HeteroAdjustedResidualsTriangle { get { return Incd.HeteroAdjustedResidualsTriangle; } }
        public FittedIncrementalsTriangle Paid_FittedIncrementalsTriangle { get { return Paid.FittedIncrementalsTriangle; } }
        public FittedIncrementalsTriangle Incd_FittedIncrementalsTriangle { get { return Incd.FittedIncrementalsTriangle; } }
        public StandardPearsonResidualsTriangle PaidStandardPearsonResidualsTriangle { get { return Paid.StandardPearsonResidualsTriangle; } }
        public StandardPearsonResidualsTriangle IncdStandardPearsonResidualsTriangle { get { return Incd.StandardPearsonResidualsTriangle; } }
        public StandardDeviationTable PaidStandardDeviationTable { get { return Paid.StandardDeviationTable; } }
        public StandardDeviationTable IncdStandardDeviationTable { get { return Incd.StandardDeviationTable; } }
        public HeteroAdjGroupsTable PaidHeteroAdjGroupsTable { get { return Paid.HeteroAdjGroupsTable; } }
        public HeteroAdjGroupsTable IncdHeteroAdjGroupsTable { get { return Incd.HeteroAdjGroupsTable; } }

        //Graphs
        public ResidualGraphs ResidualGrph { get; private set;}
        public ResidualRelativities ResidualRelativitiesGrph { get; set; }
        public Normality NormalityGrph { get; set; }
        /// <summary>
        /// UnpaidGrph has a public setter, but SummaryRes_UnpaidGraph is copied from it only once,
        /// in the constructor. Assigning a new UnpaidGraph here therefore leaves
        /// SummaryRes_UnpaidGraph pointing at the old object.
        /// </summary>
        public UnpaidGraph UnpaidGrph { get; set; }
        
                
        //Summary Results
        public UnpaidGraph SummaryRes_UnpaidGraph { get; private set; }
        public SummaryDistributionGraph SummaryRes_DistrGraph { get; private set; }

        public LinkRatiosAndAverages PaidLinkRatiosAndAverages
        {
            get { return Paid.LinkRatiosAndAverages; }
        }

        public LinkRatiosAndAverages IncdLinkRatiosAndAverages
        {
            get { return Incd.LinkRatiosAndAverages; }
        }

        public SettingsSummary SettingsSummary { get; private set; }

        public ModelSelections ModelSelections { get; set; }


        /// <summary>
        /// Null until the Segment constructor runs. Every forwarding getter above dereferences one
        /// of these, so on an instance made with the parameterless constructor those getters throw
        /// NullReferenceException.
        /// </summary>
        public IClassificationDataSet Paid { get; private set; }
        public IClassificationDataSet Incd { get; private set; }
        public IMethodDataSet Summary { get; private set; }


        /// <summary>
        /// A fixed title that IUnpaidGraphProvider exposes.
        /// </summary>
        public string ProviderTitle
        {
            get { return "ODP Bootstrap Total Unpaid Distribution"; }
        }

        /// <summary>
        /// Leaves every property null, including Paid, Incd, Summary and SummaryDTable.
        /// </summary>
        public ODPBootstrap()
        {
        }
        /// <summary>
        /// Gives Table an empty init delegate. Order matters here: ResidualGraphs and
        /// SummaryDistributionGraph are handed this while Paid, Incd and Summary are still null, so
        /// any read of those data sets during their construction sees null.
        /// </summary>
        public ODPBootstrap(Segment theMyLOB)
            : base(theMyLOB, delegate { })
        {
            SettingsSummary = new SettingsSummary(theMyLOB);

            // One shared no-op delegate, reused by every table that needs no classification step.
            var nop = new System.Action<Table>(delegate { });

            PaidLinkRatios = new PaidLinkRatios(theMyLOB, delegate(Table t) { t.ClassifyAsPaid(); });
            IncdLinkRatios = new IncdLinkRatios(theMyLOB, delegate(Table t) { t.ClassifyAsIncd(); });

            ModelOptions = new ModelOptions(theMyLOB, nop);
            ModelWts = new ModelWeights(theMyLOB, nop);
            SummaryDTable = new SummaryDeterministicTable(theMyLOB, nop);
            SummaryResultsByMod = new SummaryResultsByModel(theMyLOB, nop);
            ResidualGrph = new ResidualGraphs(this, theMyLOB, nop);
            ResidualRelativitiesGrph = new ResidualRelativities(theMyLOB, nop);
            NormalityGrph = new Normality(theMyLOB, nop);
            UnpaidGrph = new UnpaidGraph(theMyLOB, nop);

            // Holds the same instance as UnpaidGrph, not a new graph. Straight after construction
            // both properties return one object, so a change made through either one shows through
            // the other.
            SummaryRes_UnpaidGraph = UnpaidGrph;
            SummaryRes_DistrGraph = new SummaryDistributionGraph(this, theMyLOB, nop);

            // Built by the TableExtension helpers from the segment: Summary uses
            // eMethodTableTypes.Summary, while Paid and Incd each have their own generator.
            Summary = this.GenerateMethodTables(theMyLOB, TableExtension.eMethodTableTypes.Summary);
            Paid = this.GeneratePaidTables(theMyLOB);
            Incd = this.GenerateIncurredTables(theMyLOB);

            // Built last, once all three data sets exist.
            ModelSelections = new ModelSelections(theMyLOB);
        }

    }
}
