/*
 * Creates the view-model table objects for each reserving method and data class through a
 * type-keyed factory, and tags each one with a method type and/or a data-class type. It also
 * groups those tables into per-method and per-classification sets, wraps the unpaid-graph arrays
 * of a provider, and derives display names and map names from the tags. GeneratePaidTables and
 * GenerateIncurredTables build a ClassificationDataSet, which builds three MethodDataSets. Each
 * MethodDataSet creates its tables through Create<T> and its graph wrapper through
 * GetUnpaidGraphWrapper and the static accessor map. The accessor map and the Hayne type list are
 * static and are only read after type initialisation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public static class TableExtension
    {
        #region Enums...

        /// <summary>
        /// Member order matters: ClassificationDataSet derives each incurred type as its paid type
        /// plus one, so PaidCL=1 gives IncdCL=2 and PaidCC=5 gives IncdCC=6; inserting a member
        /// between a Paid/Incd pair would silently select the wrong method.
        /// </summary>
        public enum eMethodTableTypes
        {
            None = 0,
            PaidCL,
            IncdCL,
            PaidBF,
            IncdBF,
            PaidCC,
            IncdCC,
            Summary, 
            LOBAggr,
            PaidPrior,
            PaidAfter,
            IncdPrior,
            IncdAfter,
            HayneMLE_BQ,
            HayneMLE_CC,
            HayneMLE_CL,
            HayneMLE_HC,
            Mack_Diagnostics,
            Mack_Paid_Ultimate,
            Mack_Paid_Time_Horizon,
            Compilation,
            PaidGL,
            GLM_Paid,
        }

        /// <summary>
        /// Maps a method type to exactly three accessors, consumed by index in UnpaidGraphDataSet
        /// as [0] HistFreq, [1] HistX, [2] KernDensity. Types absent from the map, such as the
        /// HayneMLE types, None or Compilation, make GetUnpaidGraphWrapper throw. Both Mack paid
        /// entries read the PaidCL arrays.
        /// </summary>
        private static readonly Dictionary<eMethodTableTypes, Func<UnpaidGraph, double[]>[]> unpaidGraphAccessorMap =
            new Dictionary<eMethodTableTypes, Func<UnpaidGraph, double[]>[]>
            {
                { eMethodTableTypes.IncdBF, new Func<UnpaidGraph, double[]>[] {
                    o => o.Method_IncdBF_HistFreq, o => o.Method_IncdBF_HistX, o => o.Method_IncdBF_KernDensity,
                }},
                { eMethodTableTypes.IncdCC, new Func<UnpaidGraph, double[]>[] {
                    o => o.Method_IncdCC_HistFreq, o => o.Method_IncdCC_HistX, o => o.Method_IncdCC_KernDensity,
                }},
                { eMethodTableTypes.IncdCL, new Func<UnpaidGraph, double[]>[] {
                    o => o.Method_IncdCL_HistFreq, o => o.Method_IncdCL_HistX, o => o.Method_IncdCL_KernDensity,
                }},
                { eMethodTableTypes.PaidBF, new Func<UnpaidGraph, double[]>[] {
                    o => o.Method_PaidBF_HistFreq, o => o.Method_PaidBF_HistX, o => o.Method_PaidBF_KernDensity,
                }},
                { eMethodTableTypes.PaidCC, new Func<UnpaidGraph, double[]>[] {
                    o => o.Method_PaidCC_HistFreq, o => o.Method_PaidCC_HistX, o => o.Method_PaidCC_KernDensity,
                }},
                { eMethodTableTypes.PaidCL, new Func<UnpaidGraph, double[]>[] {
                    o => o.Method_PaidCL_HistFreq, o => o.Method_PaidCL_HistX, o => o.Method_PaidCL_KernDensity,
                }},
                { eMethodTableTypes.LOBAggr, new Func<UnpaidGraph, double[]>[] {
                    o => o.Method_LOBAggr_HistFreq, o => o.Method_LOBAggr_HistX, o => o.Method_LOBAggr_KernDensity,
                }},
                { eMethodTableTypes.Summary, new Func<UnpaidGraph, double[]>[] {
                    o => o.Method_Summary_HistFreq, o => o.Method_Summary_HistX, o => o.Method_Summary_KernDensity,
                }},
                { eMethodTableTypes.Mack_Paid_Time_Horizon, new Func<UnpaidGraph, double[]>[] {
                    o => o.Method_PaidCL_HistFreq, o => o.Method_PaidCL_HistX, o => o.Method_PaidCL_KernDensity,
                }},
                { eMethodTableTypes.Mack_Paid_Ultimate, new Func<UnpaidGraph, double[]>[] {
                    o => o.Method_PaidCL_HistFreq, o => o.Method_PaidCL_HistX, o => o.Method_PaidCL_KernDensity,
                }},
            }
        ;

        /// <summary>
        /// Data-class tag stored in TableTypeEx; ClassificationDataSet accepts only Paid and Incd,
        /// and any other value throws in NeedUsePaid.
        /// </summary>
        public enum eMethodTableTypesEx
        {
            None = 0,
            Paid,
            Incd,

            Severity,
            Frequency,
            Mack,
            GLM,
        }
        #endregion

        /// <summary>
        /// Bundles the diagnostic tables of one segment for one data class, plus BF, CC and CL
        /// method sets of the matching paid or incurred type; the classification tables are tagged
        /// only through TableTypeEx, and the method tables only through TableType.
        /// </summary>
        public class ClassificationDataSet : IClassificationDataSet
        {
            // ReSharper disable once NotAccessedField.Local
            private readonly ODPBootstrap _owner;
            public LinkRatiosAndAverages LinkRatiosAndAverages { get; private set; }
            public StandardPearsonResidualsTriangle StandardPearsonResidualsTriangle { get; private set; }
            public OutlierTable OutlierTable { get; private set; }
            public ActualVsExpectedTriangle ActualVsExpectedTriangle { get; private set; }
            public HeteroAdjustedResidualsTriangle HeteroAdjustedResidualsTriangle { get; private set; }
            public FittedIncrementalsTriangle FittedIncrementalsTriangle { get; private set; }
            public TailFactor TailFactorOptions { get; private set; }
            public TailFactorsTable TailFactorsTable { get; private set; }
            public ExtrapolationTable ExtrapolationTable { get; private set; }
            public StandardDeviationTable StandardDeviationTable { get; private set; }
            public HeteroAdjGroupsTable HeteroAdjGroupsTable { get; private set; }
            public FitStatistics FitStatistics { get; private set; }

            public IMethodDataSet BF { get; private set; }
            public IMethodDataSet CC { get; private set; }
            public IMethodDataSet CL { get; private set; }

            public ClassificationDataSet(ODPBootstrap owner, Segment segment, eMethodTableTypesEx dataClass)
            {
                this._owner = owner;
                
                // Throws ArgumentException before any table is created unless dataClass is Paid or
                // Incd.
                bool isPaid = NeedUsePaid(dataClass);
                
                if (isPaid)
                    this.BF = new MethodDataSet(this._owner, segment, eMethodTableTypes.PaidBF);
                else
                    this.BF = new MethodDataSet(this._owner, segment, eMethodTableTypes.IncdBF);

                // Relies on enum order: with isPaid false, PaidCC + 1 is IncdCC and PaidCL + 1 is
                // IncdCL.
                this.CC = new MethodDataSet(this._owner, segment, eMethodTableTypes.PaidCC + (isPaid ? 0 : 1));
                this.CL = new MethodDataSet(this._owner, segment, eMethodTableTypes.PaidCL + (isPaid ? 0 : 1));

                // Each Create call here uses the data-class overload, so these tables get
                // TableTypeEx set and keep their default TableType.
                LinkRatiosAndAverages = Create<LinkRatiosAndAverages>(segment, dataClass);
                StandardPearsonResidualsTriangle = Create<StandardPearsonResidualsTriangle>(segment, dataClass);
                OutlierTable = Create<OutlierTable>(segment, dataClass);
                ActualVsExpectedTriangle = Create<ActualVsExpectedTriangle>(segment, dataClass);
                HeteroAdjustedResidualsTriangle = Create<HeteroAdjustedResidualsTriangle>(segment, dataClass);
                FittedIncrementalsTriangle = Create<FittedIncrementalsTriangle>(segment, dataClass);
                // The outlier and tail-factor tables must exist before they are attached to the
                // tables that reference them, so their creation lines come first.
                LinkRatiosAndAverages.Outliers = OutlierTable;
                TailFactorOptions = Create<TailFactor>(segment, dataClass);
                TailFactorsTable = Create<TailFactorsTable>(segment, dataClass);
                TailFactorsTable.Options = TailFactorOptions;
                ExtrapolationTable = Create<ExtrapolationTable>(segment, dataClass);
                StandardDeviationTable = Create<StandardDeviationTable>(segment, dataClass);
                HeteroAdjGroupsTable = Create<HeteroAdjGroupsTable>(segment, dataClass);
                FitStatistics = Create<FitStatistics>(segment, dataClass);
            }

            public string CompositeTitle { get; set; }
        }

        /// <summary>
        /// Holds the deterministic, unpaid, cash-flow, CDR, run-off, loss-ratio and incrementals
        /// tables of one method, all tagged with the same method type, plus a live graph wrapper
        /// over the owner's unpaid graph.
        /// </summary>
        private class MethodDataSet : IMethodDataSet
        {
            public DeterministicCalculations DeterministicTable { get; private set; }
            public IUnpaidGraphDataSet UnpaidGraph { get; private set; }
            public UnpaidTable UnpaidTable { get; private set; }
            public CashFlow CashFlow { get; private set; }
            public CDRTable CDRTable { get; private set; }
            public RunOff RunOff { get; private set; }
            public LossRatioTable LossRatioTable { get; private set; }
            public IncrementalsTriangle IncrementalsTriangle { get; private set; }

            public MethodDataSet(IUnpaidGraphProvider owner, Segment segment, eMethodTableTypes methodType)
            {
                this.DeterministicTable = Create<DeterministicCalculations>(segment, methodType);
                this.UnpaidTable = Create<UnpaidTable>(segment, methodType);
                this.CashFlow = Create<CashFlow>(segment, methodType);
                this.CDRTable = Create<CDRTable>(segment, methodType);
                this.RunOff = Create<RunOff>(segment, methodType);
                this.LossRatioTable = Create<LossRatioTable>(segment, methodType);
                this.IncrementalsTriangle = Create<IncrementalsTriangle>(segment, methodType);
                // Created last, and throws for a method type missing from unpaidGraphAccessorMap,
                // so GenerateMethodTables with such a type fails after the seven tables above were
                // already built.
                this.UnpaidGraph = GetUnpaidGraphWrapper(owner, methodType);
            }
        }

        /// <summary>
        /// Read-only view onto one method's series inside the provider's shared UnpaidGraph; the
        /// arrays are fetched on every property read instead of being copied, and change
        /// notifications from that graph are relayed with this object as sender.
        /// </summary>
        private class UnpaidGraphDataSet : IUnpaidGraphDataSet, ISupportTitle, System.ComponentModel.INotifyPropertyChanged, IOwnedObject
        {
            private readonly IUnpaidGraphProvider _owner;
            private readonly string _name;
            private readonly bool _isSummary;
            
            private readonly Func<UnpaidGraph, double[]> histFreqAccessor;
            private readonly Func<UnpaidGraph, double[]> histXAccessor;
            private readonly Func<UnpaidGraph, double[]> kernDensityAccessor;

            /// <summary>
            /// Each getter reads the provider's current UnpaidGrph at call time, so the values
            /// follow whatever the provider holds when the getter runs.
            /// </summary>
            public double[] HistFreq { get { return histFreqAccessor(this._owner.UnpaidGrph); } }
            public double[] HistX { get { return histXAccessor(this._owner.UnpaidGrph); } }
            public double[] KernDensity { get { return kernDensityAccessor(this._owner.UnpaidGrph); } }

            public string Title
            {
                // Combines the provider title with the method name, for example "<provider> - Paid
                // Chain Ladder", and lets UnpaidGraph.AdjustTitle adapt it, passing whether this
                // is the Summary view.
                get { return this._owner.UnpaidGrph.AdjustTitle(this._owner.ProviderTitle + " - " + this._name, _isSummary); }
            }
            
            /// <summary>
            /// Uses Title as a composite format string and puts the state name into its
            /// placeholders; the state "Before" is shown as "Prior To", and any other name, such as
            /// "After", is used unchanged.
            /// </summary>
            public string GetStateTitle(string stateName)
            {
                if ("Before".Equals(stateName))
                {
                    stateName = "Prior To";
                }
                return string.Format(Title, stateName);
            }

            public string SegmentName
            {
                get { return this._owner.UnpaidGrph.SegmentName; }
            }

            public UnpaidGraphDataSet(IUnpaidGraphProvider owner, Func<UnpaidGraph, double[]>[] accessors, string name, bool isSummary)
            {
                this._owner = owner;
                this._name = name;
                this._isSummary = isSummary;
                
                this.histFreqAccessor = accessors[0];
                this.histXAccessor = accessors[1];
                this.kernDensityAccessor = accessors[2];

                // Subscribes to the UnpaidGrph instance present at construction time; the
                // subscription lasts as long as that graph holds the handler.
                this._owner.UnpaidGrph.PropertyChanged += SourcePropertyChanged;
            }

            /// <summary>
            /// Forwards the original event args unchanged, so listeners see the same property names
            /// the source graph raised; with no subscribers nothing is raised.
            /// </summary>
            void SourcePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (this.PropertyChanged == null)
                    return;

                this.PropertyChanged(this, 
                    e
                );
            }

            #region Implementation of INotifyPropertyChanged

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            #endregion

            #region Implementation of ISupportTitle

            public string ObjectType
            {
                get { return "Models"; }
            }

            public string CompositeTitle { get; set; }
            
            object IOwnedObject.Owner
            {
                get { return this._owner; }
            }

            private string _leftTitleLabel = string.Empty;
            public string LeftTitleLabel
            {
                get { return this._leftTitleLabel; }
                set { this._leftTitleLabel = value; }
            }

            private string _centerTitleLabel = string.Empty;
            public string CenterTitleLabel
            {
                get { return this._centerTitleLabel; }
                set { this._centerTitleLabel = value;}
            }

            private string _rightTitleLabel = string.Empty;
            public string RightTitleLabel
            {
                get { return this._rightTitleLabel; }
                set { this._rightTitleLabel = value;}
            }

            /// <summary>
            /// Default title font size of 11 until a caller sets another value.
            /// </summary>
            private double _titleFontSize = 11;
            public double TitleFontSize
            {
                get { return this._titleFontSize; }
                set { this._titleFontSize = value; }
            }
            #endregion
        }

        /// <summary>
        /// Method types whose map names and tag names follow their own fixed formats in GetMapName
        /// and GetMatlabTagname; the static constructor fills it with the four HayneMLE types.
        /// </summary>
        private static List<eMethodTableTypes> _hayneTypes = new List<eMethodTableTypes>();

        static TableExtension()
        {
            _hayneTypes =  new List<eMethodTableTypes>{eMethodTableTypes.HayneMLE_BQ, eMethodTableTypes.HayneMLE_CC, eMethodTableTypes.HayneMLE_CL, eMethodTableTypes.HayneMLE_HC};
        }
        
        /// <summary>
        /// Looks up the three series accessors for methodType and builds a display name from the
        /// data source and method names; for example, PaidCL gives "Paid Chain Ladder", and Summary
        /// gives "" + " " + "Best Estimate", which Trim turns into "Best Estimate".
        /// </summary>
        public static IUnpaidGraphDataSet GetUnpaidGraphWrapper(this IUnpaidGraphProvider owner, eMethodTableTypes methodType)
        {
            Func<UnpaidGraph, double[]>[] funcs;
            if (!unpaidGraphAccessorMap.TryGetValue(methodType, out funcs))
            {
                throw new ArgumentException("Unsupported value: " + methodType, "methodType");
            }

            string name = (GetDataSourceName(methodType, true) + " " + GetMethodName(methodType)).Trim();

            // Only Summary is flagged as the summary view for AdjustTitle; LOBAggr is not,
            // although it shares the same method name.
            return new UnpaidGraphDataSet(owner, funcs, name, methodType == eMethodTableTypes.Summary);
        }

        private static bool IsMack(eMethodTableTypes tableType)
        {
            switch (tableType)
            {
                case eMethodTableTypes.Mack_Diagnostics:
                case eMethodTableTypes.Mack_Paid_Time_Horizon:
                case eMethodTableTypes.Mack_Paid_Ultimate:
                    return true;
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Maps the data class to the paid/incurred switch; every value other than Paid or Incd
        /// throws.
        /// </summary>
        private static bool NeedUsePaid(eMethodTableTypesEx dataClass)
        {
            switch (dataClass)
            {
                case eMethodTableTypesEx.Paid:
                    return true;
                case eMethodTableTypesEx.Incd:
                    return false;
                default:
                    throw new ArgumentException("Value not supported: " + dataClass, "dataClass");
            }
        }

        /// <summary>
        /// Builds one method's table set without the classification tables; methodType must be a
        /// key of unpaidGraphAccessorMap, or the graph wrapper step throws.
        /// </summary>
        public static IMethodDataSet GenerateMethodTables(this ODPBootstrap owner, Segment segment, eMethodTableTypes methodType)
        {
            return new MethodDataSet(owner, segment, methodType);
        }

        /// <summary>
        /// Returns the method's display name; the types routed to default, together with types not
        /// listed at all, such as PaidGL, GLM_Paid and Compilation, yield an empty string.
        /// </summary>
        public static string GetMethodName(eMethodTableTypes tableType)
        {
            switch (tableType)
            {
                case eMethodTableTypes.PaidBF:
                case eMethodTableTypes.IncdBF:
                    return "Bornhuetter-Ferguson";
                case eMethodTableTypes.PaidCC:
                case eMethodTableTypes.IncdCC:
                case eMethodTableTypes.HayneMLE_CC:
                    return "Cape Cod";
                case eMethodTableTypes.PaidCL:
                case eMethodTableTypes.IncdCL:
                case eMethodTableTypes.HayneMLE_CL:
                case eMethodTableTypes.Mack_Paid_Ultimate:
                case eMethodTableTypes.Mack_Paid_Time_Horizon:
                    return "Chain Ladder";
                case eMethodTableTypes.Summary:
                case eMethodTableTypes.LOBAggr:
                    return "Best Estimate";
                case eMethodTableTypes.HayneMLE_BQ:
                    return "Berquist Sherman";
                case eMethodTableTypes.HayneMLE_HC:
                    return "Hoerl Curve";
                case eMethodTableTypes.None:
                case eMethodTableTypes.PaidPrior:
                case eMethodTableTypes.PaidAfter:
                case eMethodTableTypes.IncdPrior:
                case eMethodTableTypes.IncdAfter:
                case eMethodTableTypes.Mack_Diagnostics:
                    goto default;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns the data-source label, in short or long form; the Mack types count as paid, and
        /// Summary, LOBAggr, the HayneMLE types and any unlisted type yield an empty string.
        /// </summary>
        public static string GetDataSourceName(eMethodTableTypes tableTypes, bool abbreviated)
        {
            switch (tableTypes)
            {
                case eMethodTableTypes.None:
                case eMethodTableTypes.Summary:
                case eMethodTableTypes.LOBAggr:
                    goto default;

                case eMethodTableTypes.IncdCL:
                case eMethodTableTypes.IncdBF:
                case eMethodTableTypes.IncdCC:

                case eMethodTableTypes.IncdPrior:
                case eMethodTableTypes.IncdAfter:
                    return abbreviated ? "Incurred" : "Incurred Loss";

                case eMethodTableTypes.PaidCL:
                case eMethodTableTypes.PaidBF:
                case eMethodTableTypes.PaidCC:

                case eMethodTableTypes.PaidPrior:
                case eMethodTableTypes.PaidAfter:

                case eMethodTableTypes.Mack_Diagnostics:
                case eMethodTableTypes.Mack_Paid_Ultimate:
                case eMethodTableTypes.Mack_Paid_Time_Horizon:
                    return abbreviated ? "Paid" : "Paid Loss";

                case eMethodTableTypes.HayneMLE_BQ:
                case eMethodTableTypes.HayneMLE_CC:
                case eMethodTableTypes.HayneMLE_CL:
                case eMethodTableTypes.HayneMLE_HC:
                    goto default;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Fills an aggregation with its correlation tables and its line-of-business aggregate
        /// tables; none of them gets a segment, since the aggregate spans the given lines of
        /// business.
        /// </summary>
        public static void GenerateTables(Aggregation obj, IEnumerable<string> lobNames)
        {
            // The tagging action sets TableType to None, and lobNames is passed along to the
            // correlation table.
            obj.UserSelectedCorr = new UserSelectedCorrelation(null, t => t.SetMethodTableType(eMethodTableTypes.None), lobNames);
            // Uses the parameterless Create, so this table gets no segment and a no-op tagging
            // action and keeps its default TableType.
            obj.LOBAggr_RankCorr = Create<RankCorrelation>();
            // MLE and pairwise correlations are each created for the four paid/incurred
            // prior/after combinations, tagged through TableType.
            obj.MLE_PaidPrior = Create<MLECorrelation>(null, eMethodTableTypes.PaidPrior);
            obj.MLE_PaidAfter = Create<MLECorrelation>(null, eMethodTableTypes.PaidAfter);
            obj.MLE_IncdPrior = Create<MLECorrelation>(null, eMethodTableTypes.IncdPrior);
            obj.MLE_IncdAfter = Create<MLECorrelation>(null, eMethodTableTypes.IncdAfter);
            obj.PairWise_PaidPrior = Create<PairWiseCorrelation>(null, eMethodTableTypes.PaidPrior);
            obj.PairWise_PaidAfter = Create<PairWiseCorrelation>(null, eMethodTableTypes.PaidAfter);
            obj.PairWise_IncdPrior = Create<PairWiseCorrelation>(null, eMethodTableTypes.IncdPrior);
            obj.PairWise_IncdAfter = Create<PairWiseCorrelation>(null, eMethodTableTypes.IncdAfter);
            
            obj.LOBAggr_UnpaidTable = Create<UnpaidTable>(null, eMethodTableTypes.LOBAggr);
            obj.LOBAggr_CashFlow = Create<CashFlow>(null, eMethodTableTypes.LOBAggr);
            obj.LOBAggr_CDRTable = Create<CDRTable>(null, eMethodTableTypes.LOBAggr);
            obj.LOBAggr_RunOff = Create<RunOff>(null, eMethodTableTypes.LOBAggr);
            obj.LOBAggr_LossRatioTable = Create<LossRatioTable>(null, eMethodTableTypes.LOBAggr);
            obj.LOBAggr_IncrementalsTriangle = Create<IncrementalsTriangle>(null, eMethodTableTypes.LOBAggr);
            obj.LOBAggrGrph = Create<UnpaidGraph>(null, eMethodTableTypes.LOBAggr);
        }

        /// <summary>
        /// Fills a compilation model with its aggregate tables; each one is tagged Compilation and
        /// given a reference back to the compilation model, which GetMapName later turns into a
        /// fixed map-name prefix.
        /// </summary>
        public static void GenerateTables(CompilationModel compilation)
        {
            compilation.LOBAggr_UnpaidTable = Create<CompilationUnpaidTable>(null, eMethodTableTypes.Compilation, compilation);
            compilation.LOBAggr_CashFlow = Create<CompilationCashFlow>(null, eMethodTableTypes.Compilation, compilation);
            compilation.LOBAggr_CDRTable = Create<CompilationCDRTable>(null, eMethodTableTypes.Compilation, compilation);
            compilation.LOBAggr_RunOff = Create<CompilationRunOff>(null, eMethodTableTypes.Compilation, compilation);
            compilation.LOBAggr_LossRatioTable = Create<CompilationLossRatioTable>(null, eMethodTableTypes.Compilation, compilation);
            compilation.LOBAggr_IncrementalsTriangle = Create<CompilationIncrementalsTriangle>(null, eMethodTableTypes.Compilation, compilation);
            compilation.LOBAggrGrph = Create<CompilationUnpaidGraph>(null, eMethodTableTypes.Compilation, compilation);
        }

        /// <summary>
        /// Builds the map name of a table's result from its tags. Hayne tables and Compilation
        /// tables return early with fixed formats. Otherwise the type part is chosen in this order:
        /// a Mack tag, then TableType, then TableTypeEx. It is uppercased when the postfix is all
        /// upper case and upperCase is true, and then joined with the prefix and postfix.
        /// </summary>
        public static string GetMapName(this Table table, string prefix, string postfix, bool underScore = true, bool upperCase = true, bool runLocalResults = true)
        {
            // Hayne tables ignore every flag: prefix "P" with postfix "X" gives "P_X".
            if (_hayneTypes.Contains(table.TableType))
            {
                return prefix + "_" + postfix;
            }
            
            if (table.GetMethodTableType() == eMethodTableTypes.Compilation)
            {
                return "AGG0001_" + postfix;
            }
            
            string ret_str = "";
            
            string table_type = "";
            eMethodTableTypes accet = table.GetMethodTableType();
            eMethodTableTypesEx exct = table.GetMethodTableTypeEx();
            // With runLocalResults a Mack table maps like a paid chain-ladder one, giving
            // "PaidCL"; otherwise the table's own MackName is used.
            if (exct == eMethodTableTypesEx.Mack)
            {
                if (runLocalResults)
                {
                    table_type = eMethodTableTypes.PaidCL.ToString();
                }
                else
                {
                    table_type = table.MackName;
                }
            }
            else if (accet != eMethodTableTypes.None)
            {
                table_type = accet.ToString();
            }
            else if (exct != eMethodTableTypesEx.None)
            {
                table_type = exct.ToString();
            }

            // Uppercases only when the postfix has no lower-case letters; with postfix "ULT" the
            // type part "PaidCL" becomes "PAIDCL", while with postfix "Ult" it stays "PaidCL".
            if ((postfix.CompareTo(postfix.ToUpper()) == 0) & upperCase)
                table_type = table_type.ToUpper();

            bool predefinedHas = false;

            // A prefix of "_" means "use a separator but no prefix text". A non-empty prefix gets
            // "_" appended. An empty prefix means no separator at all.
            if (prefix == "_")
            {
                predefinedHas = true;
                prefix = string.Empty;
            }

            else if (prefix != string.Empty)
                predefinedHas = true;

            if ((prefix != string.Empty) & predefinedHas)
                prefix = prefix + "_";


            // Summary tables and tables with no type part return the bare postfix. For PaidCL with
            // postfix "ULT": prefix "X" gives "X_PAIDCL_ULT", prefix "_" gives "PAIDCL_ULT",
            // prefix "" gives "PAIDCLULT", and underScore false with prefix "X" gives
            // "X_PAIDCLULT".
            if (accet == eMethodTableTypes.Summary || 
                (table_type == string.Empty))
            {
                ret_str = postfix;
            }
            else
            {
                if (predefinedHas & underScore)
                    ret_str = prefix + table_type + "_" + postfix;
                else
                    ret_str = prefix + table_type + postfix;
            }


            return ret_str;
        }

        /// <summary>
        /// Builds a dotted tag of the form type.typeEx.name from the enum names, for example
        /// "HayneMLE_CC.None.x" for name "x"; it is only defined for Hayne tables, and any other
        /// table throws InvalidOperationException.
        /// </summary>
        public static string GetMatlabTagname(this Table table, string name)
        {
            if (_hayneTypes.Contains(table.TableType))
            {
                return table.TableType+ "." + table.TableTypeEx + "." + name;
            }
            else
                throw new InvalidOperationException();
        }

        /// <summary>
        /// These four accessors expose the table's TableType and TableTypeEx, either as enum values
        /// or as their enum member names.
        /// </summary>
        public static string GetTableType(this Table table)
        {
            return table.GetMethodTableType().ToString();
        }

        public static eMethodTableTypes GetTableTypeEnum(this Table table)
        {
            return table.GetMethodTableType();
        }

        public static string GetTableTypeEx(this Table table)
        {
            return table.GetMethodTableTypeEx().ToString();
        }

        public static eMethodTableTypesEx GetTableTypeExEnum(this Table table)
        {
            return table.GetMethodTableTypeEx();
        }

        /// <summary>
        /// These typed overloads only build the tagging action and pass it on; all creation goes
        /// through the final Create&lt;T&gt;(Segment, Action&lt;Table&gt;).
        /// </summary>
        private static T Create<T>(Segment theLOB, eMethodTableTypes tblType)
            where T : Table
        {
            return Create<T>(theLOB, t => t.SetMethodTableType(tblType));
        }

        /// <summary>
        /// Sets the method type first and then links the compilation model, inside the same action
        /// passed to the factory.
        /// </summary>
        private static T Create<T>(Segment theLOB, eMethodTableTypes tblType, CompilationModel compilation)
            where T : Table, ICompilationResultTable
        {
            return Create<T>(theLOB, t =>
            {
                t.SetMethodTableType(tblType);
                (t as ICompilationResultTable).CompilationModel = compilation;
            });
        }

        private static T Create<T>(Segment theLOB, eMethodTableTypesEx tblTypeEx)
            where T : Table
        {
            return Create<T>(theLOB, t => t.SetMethodTableTypeEx(tblTypeEx));
        }

        private static T Create<T>(Segment theLOB, eMethodTableTypes tblType, eMethodTableTypesEx tblTypeEx)
            where T : Table
        {
            return Create<T>(theLOB, t => t.SetMethodTableType(tblType, tblTypeEx));
        }

        /// <summary>
        /// Resolves from FactoryBuilder a constructor delegate keyed by typeof(T), calls it with
        /// the segment and the tagging action, refreshes the labels of the new table and casts it
        /// to T. A null action becomes a no-op, so the factory never receives null.
        /// </summary>
        private static T Create<T>(Segment theLOB = null, Action<Table> tableAction = null)
            where T : Table                                       
        {
            if (tableAction == null)
                tableAction = t => { };

            var table = FactoryBuilder.Generate<Func<Segment, Action<Table>, Table>>(typeof(T)).Invoke(theLOB, tableAction);
            // Labels are refreshed after the factory returns, so every created table has its
            // labels set before a caller sees it.
            table.RefreshLabels();
            // A factory result that is not a T makes this cast throw InvalidCastException.
            return (T)table;
        }

        /// <summary>
        /// These two helpers change only TableTypeEx and leave TableType as it was.
        /// </summary>
        public static void ClassifyAsPaid(this Table table)
        {
            table.SetMethodTableTypeEx(eMethodTableTypesEx.Paid);
        }

        public static void ClassifyAsIncd(this Table table)
        {
            table.SetMethodTableTypeEx(eMethodTableTypesEx.Incd);
        }

        /// <summary>
        /// The private set/get helpers below read and write the TableType and TableTypeEx
        /// properties of VMBase, which is where every tag in this file is stored.
        /// </summary>
        private static void SetMethodTableType(this VMBase vm, eMethodTableTypes value)
        {
            vm.TableType = value;
        }

        private static void SetMethodTableType(this VMBase vm, eMethodTableTypes value1, eMethodTableTypesEx value2)
        {
            vm.TableType = value1;
            vm.TableTypeEx = value2;
        }

        private static eMethodTableTypes GetMethodTableType(this VMBase vm)
        {
            return vm.TableType;
        }

        private static void SetMethodTableTypeEx(this VMBase vm, eMethodTableTypesEx value)
        {
            vm.TableTypeEx = value;
        }

        private static eMethodTableTypesEx GetMethodTableTypeEx(this VMBase vm)
        {
            return vm.TableTypeEx;
        }
        
        /// <summary>
        /// Both entry points build a full classification set for one segment, differing only in the
        /// data class, which selects the paid or the incurred BF, CC and CL method types.
        /// </summary>
        public static IClassificationDataSet GeneratePaidTables(this ODPBootstrap owner, Segment segment)
        {
            return new ClassificationDataSet(owner, segment, eMethodTableTypesEx.Paid);
        }

        public static IClassificationDataSet GenerateIncurredTables(this ODPBootstrap owner, Segment segment)
        {
            return new ClassificationDataSet(owner, segment, eMethodTableTypesEx.Incd);
        }
    }
}
