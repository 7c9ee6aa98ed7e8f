using System;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// The generalized linear model (paid loss) of one segment: its options, tail assumptions and
    /// bend points, result tables and graphs. Like <see cref="Mack"/> and <see cref="HayneMLE"/>,
    /// the parameterless constructor (used when loading) leaves every part null.
    /// </summary>
    public class GLM : ISpecialSerializer
    {
        private readonly Segment _segment;

        public GLM()
        {
        }

        public GLM(Segment segment)
        {
            _segment = segment;

            // Tagged like the GLM weights (GlmDiagnostics): paid GL tables.
            void InitGlm(Table table)
            {
                table.TableTypeEx = TableExtension.eMethodTableTypesEx.Paid;
                table.TableType = TableExtension.eMethodTableTypes.PaidGL;
            }

            ModelOptions = new GLMOptions(segment, InitGlm);
            TailFactorAssumptions = new GlmTailFactorAssumptions(this);
            PiecewiseAdjustmentFactors = new GlmPiecewiseAdjustmentFactors(this);
            PaidUltimate = new GlmOutput(segment);
            Diagnostics = new GlmDiagnostics(segment);
            ParamReview = new GlmParamReviewObject(segment);
            ModelFitDiagnostics = new GlmModelFitDiagnostics(segment, InitGlm);
            FittedIncrementals = new GlmFittedIncrementalsTriangle(segment, InitGlm);
            ActualVsExpected = new GlmActualVsExpectedTriangle(segment, InitGlm);
            PearsonResiduals = new GlmPearsonResidualsTriangle(segment, InitGlm);
            DevianceResiduals = new GlmDevianceResidualsTriangle(segment, InitGlm);
            TailFactorDiagnostics = new GlmTailFactorDiagnostics(segment, InitGlm);
            NormalityGraph = new GlmNormalityAndBoxPlotGraph(segment);
            ResidualGraphs = new GlmResidualGraphs(this, segment, InitGlm);
        }

        public GLMOptions ModelOptions { get; private set; }

        public GlmTailFactorAssumptions TailFactorAssumptions { get; private set; }

        public GlmPiecewiseAdjustmentFactors PiecewiseAdjustmentFactors { get; private set; }

        public GlmOutput PaidUltimate { get; private set; }

        public GlmDiagnostics Diagnostics { get; private set; }

        public GlmParamReviewObject ParamReview { get; private set; }

        public GlmModelFitDiagnostics ModelFitDiagnostics { get; private set; }

        public GlmFittedIncrementalsTriangle FittedIncrementals { get; private set; }

        public GlmActualVsExpectedTriangle ActualVsExpected { get; private set; }

        public GlmPearsonResidualsTriangle PearsonResiduals { get; private set; }

        public GlmDevianceResidualsTriangle DevianceResiduals { get; private set; }

        public GlmTailFactorDiagnostics TailFactorDiagnostics { get; private set; }

        public GlmNormalityAndBoxPlotGraph NormalityGraph { get; private set; }

        public GlmResidualGraphs ResidualGraphs { get; private set; }

        /// <summary>
        /// The segment's paid classification tables (those of its ODP bootstrap), which the GLM
        /// residual graphs are read beside.
        /// </summary>
        public IClassificationDataSet Paid => _segment?.ODPBootstrap?.Paid;

        /// <summary>
        /// Resizes the bend-point table to the current tail assumptions.
        /// </summary>
        public void InitializeGlmTailParameterization(bool enabled)
        {
            InitializeGlmTailParameterization(enabled, TailFactorAssumptions.PeriodsOfTailExtrapolation, TailFactorAssumptions.NumberOfAdjustmentNodes);
        }

        public void InitializeGlmTailParameterization(bool enabled, int periodsOfTailExtrapolation, int numberOfAdjustmentNodes)
        {
            PiecewiseAdjustmentFactors.Initialize(enabled, periodsOfTailExtrapolation, numberOfAdjustmentNodes);
        }

        /// <summary>
        /// Writes the bend points into the model options as the tail string handed to the engine;
        /// with the tail distribution switched off the string is empty.
        /// </summary>
        public void SetTailParameterizationGlmString(bool enabled)
        {
            ModelOptions.GlmTailParameterizationString = enabled ? PiecewiseAdjustmentFactors.GetTailParameterizationString() : string.Empty;
        }

        /// <summary>
        /// The tail assumptions go before the bend points: loading the bend points resizes them to
        /// the assumptions. The weights, parameter review, fit diagnostics and graphs are saved
        /// under their own names.
        /// </summary>
        public void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => ModelOptions, "");
            serializer.Serialize(() => TailFactorAssumptions, "");
            serializer.Serialize(() => PiecewiseAdjustmentFactors, "");
            serializer.Serialize(() => PaidUltimate, "");
            serializer.Serialize(() => FittedIncrementals, "");
            serializer.Serialize(() => ActualVsExpected, "");
            serializer.Serialize(() => PearsonResiduals, "");
            serializer.Serialize(() => DevianceResiduals, "");
            serializer.Serialize(() => TailFactorDiagnostics, "");
        }
    }
}
