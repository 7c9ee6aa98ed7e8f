/*
 * Groups the Mack diagnostic graphs, tables and option objects for one segment so they can be
 * created, filled from result key-value pairs and saved as a unit. The segment constructor builds
 * every component with the same initializer, which marks each table as a Mack diagnostics table.
 * LoadFromMatlabResults then loads and invalidates the components one after another. Serialize
 * reads or writes them through one shared sequence of calls.
 */
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class Diagnostics : ISpecialSerializer
    {
        /// <summary>
        /// Leaves every component property null. Called in that state, LoadFromMatlabResults fails
        /// at NormalityGraph, the exception is caught, and it returns false.
        /// </summary>
        public Diagnostics() { }

        public Diagnostics(Segment segment)
        {
            // Passed to each component constructor so every created table carries the Mack
            // extended type and the Mack_Diagnostics table type.
            void InitMack(Table table)
            {
                table.TableTypeEx = TableExtension.eMethodTableTypesEx.Mack;
                table.TableType = TableExtension.eMethodTableTypes.Mack_Diagnostics;
            }

            ResidualRelativitiesGraph = new MackResidualRelativitiesGraph(segment, InitMack);
            ResidualGraph = new MackResidualGraph(segment, InitMack);
            NormalityGraph = new MackNormalityAndBoxPlotGraph(segment, InitMack);
            ResidualsTable = new MackResidualTable(segment, InitMack);
            TailFactorOptions = new TailFactor(segment, InitMack);
            // The tail factors table is given the same TailFactor instance exposed as
            // TailFactorOptions, so both properties refer to one options object.
            TailFactorsTable = new TailFactorsTable(segment, InitMack) {Options = TailFactorOptions};
            ExtrapolationTable = new MackExtrapolationTable(segment, InitMack);
            StandardDeviationTable = new MackStandardDeviationTable(segment, InitMack);
            DiagnosticOptions = new CLModelOptions(segment, InitMack);
            LinkRatiosAndAverages = new MackLinkRatiosAndAverages(segment, InitMack);
        }

        public string CompositeTitle { get; set; }

        public MackResidualRelativitiesGraph ResidualRelativitiesGraph { get; private set; }

        public MackResidualGraph ResidualGraph { get; private set; }

        public MackNormalityAndBoxPlotGraph NormalityGraph { get; private set; }

        public HayneResidualTable ResidualsTable { get; private set; }

        public TailFactor TailFactorOptions { get; private set; }

        public TailFactorsTable TailFactorsTable { get; private set; }

        public MackExtrapolationTable ExtrapolationTable { get; private set; }

        public MackStandardDeviationTable StandardDeviationTable { get; private set; }

        public CLModelOptions DiagnosticOptions { get; private set; }

        public MackLinkRatiosAndAverages LinkRatiosAndAverages { get; private set; }


        /// <summary>
        /// Returns true only when every component loaded without an exception. Loading stops at the
        /// first failure, so the result can be partly updated: components earlier in the sequence
        /// keep their newly loaded data and later ones are untouched. SegmentIndex defaults to
        /// ModelExtensions.NoneIndex and goes unchanged to each component.
        /// </summary>
        public bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var ok = true;

            try
            {
                NormalityGraph.LoadFromMatlabResults(KVPInfo, SegmentIndex);
                NormalityGraph.Invalidate();
                ResidualGraph.LoadFromMatlabResults(KVPInfo, SegmentIndex);
                ResidualGraph.Invalidate();
                ResidualRelativitiesGraph.LoadFromMatlabResults(KVPInfo, SegmentIndex);
                ResidualRelativitiesGraph.Invalidate();
                ResidualsTable.LoadFromMatlabResults(KVPInfo, SegmentIndex);
                ResidualsTable.Invalidate();
                StandardDeviationTable.LoadFromMatlabResults(KVPInfo, SegmentIndex);
                StandardDeviationTable.Invalidate();
                TailFactorOptions.LoadFromMatlabResults(KVPInfo, SegmentIndex);
                TailFactorOptions.Invalidate();
                TailFactorsTable.LoadFromMatlabResults(KVPInfo, SegmentIndex);
                TailFactorsTable.Invalidate();
                DiagnosticOptions.LoadFromMatlabResults(KVPInfo, SegmentIndex);
                DiagnosticOptions.Invalidate();
                LinkRatiosAndAverages.LoadFromMatlabResults(KVPInfo, SegmentIndex);
                LinkRatiosAndAverages.Invalidate();
                ExtrapolationTable.LoadFromMatlabResults(KVPInfo, SegmentIndex);
                ExtrapolationTable.Invalidate();
            }
            catch
            {
                // The bare catch takes any exception, including one from a null component, and
                // turns it into a false return instead of rethrowing.
                ok = false;
            }

            return ok;
        }

        #region Serialization

        /// <summary>
        /// Gets a serializer for this object from the file and runs the shared member sequence,
        /// passing the file's loading flag along.
        /// </summary>
        public void Serialize(NovusFile file)
        {
            var s = file.GetSerializer(this, null);
            Serialize(s, file.IsLoading);
        }

        /// <summary>
        /// The same calls serve both loading and saving, so changing which members are listed, or
        /// their order, affects both directions alike. ExtrapolationTable and CompositeTitle are
        /// not in the list.
        /// </summary>
        public void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => NormalityGraph, "");
            serializer.Serialize(() => ResidualGraph, "");
            serializer.Serialize(() => ResidualRelativitiesGraph, "");
            serializer.Serialize(() => ResidualsTable, "");
            serializer.Serialize(() => StandardDeviationTable, "");
            serializer.Serialize(() => TailFactorOptions, "");
            serializer.Serialize(() => TailFactorsTable, "");
            serializer.Serialize(() => DiagnosticOptions, "");
            serializer.Serialize(() => LinkRatiosAndAverages, "");
        }

        #endregion
    }
}
