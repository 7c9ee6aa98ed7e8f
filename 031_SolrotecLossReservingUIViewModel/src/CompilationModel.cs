using SyvaLio;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class CompilationModel : Prism.Mvvm.BindableBase, ISpecialSerializer, IUnpaidGraphProvider
    {
        #region Public fields
        /// <summary>
        /// The compilation prefix to track graphs.
        /// </summary>
        const string CompPrefix = "Compilation: ";

        /// <summary>
        /// A character that we use to separate the guid and the 
        /// csv name in unique names
        /// </summary>
        const char CompNameSeparator = ';';

        /// <summary>
        /// The prefex we use in order to store an abbreviated name in the unique name
        /// </summary>
        const string ShortNamePrefix = "ShortName: ";

        /// <summary>
        /// A link back to the collection that owns this instance.
        /// </summary>
        public CompilationCollection Owner { get; set; } // becomes instantiated when we add this to the collection.

        /// <summary>
        /// A unique identifier.
        /// </summary>
        public Guid Guid { get; private set; }

        /// <summary>
        /// The name of the compiled result.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// A description of the compiled result.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The number of simulation results used to
        /// generate compiled results output.
        /// </summary>
        public int OutputIterations { get; set; }

        /// <summary>
        /// How to compile the results.
        /// </summary>
        public CompilationType CompilationType { get; set; }

        /// <summary>
        /// All csv files used to generate results.
        /// </summary>
        public string[] CsvFiles { get; set; }

        public double[][] WeightColumns { get; set; }

        public double[] Premiums { get; set; }

        public double[,] CorrelationMatrix { get; set; }

        public int DOFreedom { get; set; }

        /// <summary>
        /// Unpaid Distribution per LOB
        /// </summary>
        public IUnpaidGraphDataSet UnpaidGraph { get; private set; }
        #endregion

        #region Public tables
        /// <summary>
        /// The unpaid table for the aggregate LOB
        /// </summary>
        public CompilationUnpaidTable LOBAggr_UnpaidTable { get; set; }

        /// <summary>
        /// The CDR table for the aggregate LOB
        /// </summary>
        public CompilationCDRTable LOBAggr_CDRTable { get; set; }

        /// <summary>
        /// The LossRatio table for the aggregate LOB
        /// </summary>
        public CompilationLossRatioTable LOBAggr_LossRatioTable { get; set; }

        /// <summary>
        /// The Incrementals Triangle table for the aggregate LOB
        /// </summary>
        public CompilationIncrementalsTriangle LOBAggr_IncrementalsTriangle { get; set; }

        /// <summary>
        /// The Cash Flow table for the aggregate LOB
        /// </summary>
        public CompilationCashFlow LOBAggr_CashFlow { get; set; }

        /// <summary>
        /// The Run-off table for the aggregate LOB
        /// </summary>
        public CompilationRunOff LOBAggr_RunOff { get; set; }

        /// <summary>
        /// The Unpaid Graph data for the aggregate LOB
        /// </summary>
        public CompilationUnpaidGraph LOBAggrGrph { get; set; }
        #endregion

        /// <summary>
        /// The graph provider exposes the aggregate unpaid graph table.
        /// </summary>
        UnpaidGraph IUnpaidGraphProvider.UnpaidGrph => LOBAggrGrph;

        /// <summary>
        /// The title shown for the unpaid distribution graph.
        /// </summary>
        public string ProviderTitle => Name + " - Unpaid Distribution";

        /// <summary>
        /// New instances start with 10000 output iterations and a fresh guid; the arrays stay null
        /// until they are set or loaded.
        /// </summary>
        public CompilationModel()
        {
            Name = "";
            Description = "";
            OutputIterations = 10000;
            Guid = Guid.NewGuid();
        }

        public void GenerateTables()
        {
            TableExtension.GenerateTables(this);
            // The unpaid graph wrapper is built from the aggregate tables, so it must be created
            // after they are generated.
            UnpaidGraph = TableExtension.GetUnpaidGraphWrapper(this, TableExtension.eMethodTableTypes.LOBAggr);
        }

        async public Task Run(ProjectViewModel pvm)
        {
            await Owner.Run(pvm, this);
        }

        public void LoadFromMatlabResults(Dictionary<string, string> kvps)
        {
            // Every aggregate table loads from the same key/value results with -1 as its index,
            // then recalculates.
            LOBAggr_UnpaidTable .LoadFromMatlabResults(kvps, -1); LOBAggr_UnpaidTable .ReCalculate(false);
            LOBAggr_CDRTable    .LoadFromMatlabResults(kvps, -1); LOBAggr_CDRTable    .ReCalculate(false);
            LOBAggr_LossRatioTable.LoadFromMatlabResults(kvps, -1); LOBAggr_LossRatioTable.ReCalculate(false);
            LOBAggr_IncrementalsTriangle.LoadFromMatlabResults(kvps, -1); LOBAggr_IncrementalsTriangle.ReCalculate(false);
            LOBAggr_CashFlow    .LoadFromMatlabResults(kvps, -1); LOBAggr_CashFlow    .ReCalculate(false);
            LOBAggr_RunOff      .LoadFromMatlabResults(kvps, -1); LOBAggr_RunOff      .ReCalculate(false);
            LOBAggrGrph         .LoadFromMatlabResults(kvps, -1); LOBAggrGrph         .ReCalculate(false);
        }

        public void Delete(out string errorMessage)
        {
            errorMessage = string.Empty;
            // With no owner, nothing is removed and the error message stays empty.
            Owner?.RemoveCompilation(this, out errorMessage);
        }

        /// <summary>
        /// Gets an alphanumeric unique name that can be used as a column header or
        /// as a row in a results table.
        /// </summary>
        /// <returns></returns>
        public string GetUniqueNameAndCompilationName()
        {
            // Example: "Compilation: <guid>;Reserve A". The guid keeps the name unique even when
            // two compilations share a display name.
            return CompPrefix + Guid.ToString() + CompNameSeparator + Name;
        }

        /// <summary>
        /// Creates an interface name for an input csvfile.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="abbrName"></param>
        /// <returns></returns>
        public static string CreateCsvName(string path, string abbrName)
        {
            if (!string.IsNullOrEmpty(abbrName))
            {
                // Example: abbrName "S1" and path "a.csv" give "ShortName: S1;a.csv". With no
                // abbreviation the bare path is returned, so older names without a short name
                // still decode.
                return ShortNamePrefix + abbrName + CompNameSeparator + path;
            }
            return path;
        }

        /// <summary>
        /// Called from ProjectViewModel to set CompilationType inputs.
        /// </summary>
        /// <param name="projectSettings"></param>
        /// <param name="numExtrapolationPeriods"></param>
        /// <param name="addElement"></param>
        public void SetElements(ProjectSettings projectSettings, int numExtrapolationPeriods, Action<string, object> addElement)
        {
            // Array sizes must match the exposure period count before Premiums and the weight
            // columns are written out, or the engine would receive vectors of the wrong length.
            AdjustNumRows(projectSettings.nExpoPeriods);
            addElement("CompilationType", CompilationType);
            addElement("OutputIterations", OutputIterations);
            addElement("NumExpoPeriods", projectSettings.nExpoPeriods);
            addElement("ExpoPeriodLength", projectSettings.ExpoPeriodLength);
            addElement("NumDevlPeriods", projectSettings.nDevlPeriods);
            addElement("DevPeriodLength", projectSettings.DevPeriodLength);
            addElement("NumPeriodsExtrap", numExtrapolationPeriods);
            addElement("CompilationName", Name);
            addElement("NumModels", CsvFiles.Length);
            addElement("Percentiles", projectSettings.Percentiles.N_ToRowVectorString());
            addElement("Seed", projectSettings.Seed);
            addElement("SaveResults", projectSettings.IsSavedResultsbyIterationSelected() ? "Yes" : "No");
            addElement("OutputFolder", GetCompilationFolder());
            addElement("Premiums", Premiums.N_ToRowVectorString());

            // we use an array of  parallel vectors to represent this datatype in matlab, so we insert it piecemeal
            for (int index = 0; index < CsvFiles.Length; index++)
            {
                // A compilation that references another compilation is passed to the engine by
                // that compilation's current name rather than by its stored unique name.
                if (TryParseUniqueName(CsvFiles[index], out Guid guid))
                {
                    // the csvname is a reference to another compilation
                    var comp = Owner.GetCompilation(guid);
                    // pass the compilation's name
                    addElement($"Input{index + 1}_File", comp.Name);
                }
                else
                {
                    // just pass the csv name
                    addElement($"Input{index + 1}_File", StripShortName(CsvFiles[index]));
                }

                // Weights are only sent for a weighted average; a sum uses the correlation matrix
                // and degrees of freedom instead.
                if (CompilationType == CompilationType.WeightedAverage)
                {
                    // Every input is sent with the same weight type "R".
                    addElement($"Input{index + 1}_WeightType", "R");
                    addElement($"Input{index + 1}_Weights", WeightColumns[index].N_ToRowVectorString());
                }
            }

            if (CompilationType == CompilationType.Sum)
            {
                addElement("CorrCoefMatrix", CorrelationMatrix.N_ToMatrixString());
                addElement("tDistDoF", DOFreedom);
            }
        }

        /// <summary>
        /// Ensures we have consistent array sizes across each array.
        /// </summary>
        /// <param name="numRows"></param>
        public void AdjustNumRows(int numRows)
        {
            // This if statement stops during the loading process, when numRows will be zero
            if(Premiums != null && numRows != Premiums.Length)
            {
                // Existing premiums are kept by position; rows added by growing the array become
                // NaN, and rows past numRows are dropped when it shrinks.
                var old = Premiums;
                Premiums = new double[numRows];
                for (int i = 0; i < numRows; i++)
                {
                    if (i < old.Length)
                    {
                        Premiums[i] = old[i];
                    }
                    else
                    {
                        Premiums[i] = double.NaN;
                    }
                }
            }

            // Each weight column is resized on its own; new rows get a weight of 1 so added
            // periods start evenly weighted.
            if (WeightColumns != null)
            {
                // WeightColumns is jagged, so GetLength(0) is the number of input files, not the
                // number of rows.
                for (int columnIndex = 0; columnIndex < WeightColumns.GetLength(0); columnIndex++)
                {
                    if (numRows != WeightColumns[columnIndex].Length)
                    {
                        var oldColumn = WeightColumns[columnIndex];
                        WeightColumns[columnIndex] = new double[numRows];
                        for (int i = 0; i < numRows; i++)
                        {
                            // write over the old values
                            if (i < oldColumn.Length)
                            {
                                WeightColumns[columnIndex][i] = oldColumn[i];
                            }
                            else // init to 1
                            {
                                WeightColumns[columnIndex][i] = 1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extract the human readable inputfile name.
        /// </summary>
        /// <param name="uniqueName"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool TryParseUniqueName(string uniqueName, out string name)
        {
            name = string.Empty;
            if (IsCompilationReferenceName(uniqueName))
            {
                // Compilation: 00000000-0000-0000-0000-000000000000;testcompilation8
                int index = uniqueName.IndexOf(CompNameSeparator);
                if (index != -1)
                {
                    name = uniqueName.Substring(index + 1);
                    return true;
                }
            }
            else if (HasShortName(uniqueName))
            {
                // ShortName: Sample_Name_1;1.csv
                int index = uniqueName.LastIndexOf(CompNameSeparator);
                if (index != -1)
                {
                    // The short name sits between the prefix and the last separator, so a short
                    // name that itself contains ';' is kept whole.
                    name = uniqueName.Substring(ShortNamePrefix.Length, index - ShortNamePrefix.Length);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Extract the guid from a CompilationModel.GetUniqueNameAndCompilationName() string.
        /// </summary>
        /// <param name="uniqueName"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static bool TryParseUniqueName(string uniqueName, out Guid guid)
        {
            guid = Guid.Empty;
            if (IsCompilationReferenceName(uniqueName))
            {
                // uniqueName = "Compilation: 00000000-0000-0000-0000-000000000000;testcompilation3"
                int index = uniqueName.IndexOf(CompNameSeparator);
                // uniqueName = "Compilation: 00000000-0000-0000-0000-000000000000"
                if (index == -1)
                {
                    index = uniqueName.Length;
                }
                // When no separator follows the guid, the guid runs to the end of the string, so a
                // bare reference without a name still parses.
                int length = index - CompPrefix.Length;
                // testGuid = "00000000-0000-0000-0000-000000000000";
                return Guid.TryParse(uniqueName.Substring(CompPrefix.Length, length), out guid);
            }

            return false;
        }

        /// <summary>
        /// Strips the trailing compilation name from a compilation unique name.
        /// </summary>
        /// <param name="uniqueName"></param>
        /// <returns></returns>
        public static string StripCompilationName(string uniqueName)
        {
            // For a compilation Unique name:
            // "Compilation: 00000000-0000-0000-0000-000000000000;testcompilation3"
            // returns just
            // "Compilation: 00000000-0000-0000-0000-000000000000"
            if (IsCompilationReferenceName(uniqueName))
            {
                int index = uniqueName.IndexOf(CompNameSeparator);
                if(index != -1)
                {
                    return uniqueName.Substring(0, index);
                }
            }

            return uniqueName;
        }

        /// <summary>
        /// True if uniqueName is the result of a call to GetUniqueNameAndCompilationName().
        /// </summary>
        /// <param name="uniqueName"></param>
        /// <returns></returns>
        public static bool IsCompilationReferenceName(string uniqueName)
        {
            // Matching is by prefix only and is case sensitive; a null argument throws.
            return uniqueName.StartsWith(CompPrefix);
        }

        /// <summary>
        /// Converts a uniqueName into a humanly readable name.
        /// For example, strips the leading ShortName from the name.
        /// </summary>
        /// <param name="uniqueName"></param>
        /// <returns></returns>
        public static string StripShortName(string uniqueName)
        {
            // For a csvfile that had a short name alternative:
            // "ShortName: sample_name_1;00000000-0000-0000-0000-000000000000.csv"
            // returns just:
            // "00000000-0000-0000-0000-000000000000.csv"
            if(HasShortName(uniqueName))
            {
                // LastIndexOf is used so the path after the final separator is returned even when
                // the short name contains ';'. HasShortName guarantees the prefix, and
                // CreateCsvName always adds a separator after it.
                int index = uniqueName.LastIndexOf(CompNameSeparator);
                return uniqueName.Substring(index + 1);
            }

            // No short name included - string is either completely unique (for imported csv files), or
            // a csvname from a previous version of this program that did not include the short name feature
            return uniqueName;
        }

        /// <summary>
        /// True if uniqueName is the result of a call to CreateCsvName with a non-empty abbrName.
        /// </summary>
        /// <param name="uniqueName"></param>
        /// <returns></returns>
        private static bool HasShortName(string uniqueName)
        {
            return uniqueName.StartsWith(ShortNamePrefix);
        }

        /// <summary>
        /// Gets the compilations folder
        /// </summary>
        /// <returns>The path to the compilations folder, creating if it doesn't exist
        /// at Environment.GetFolderPath(SpecialFolder.Personal)\Solrotec\Arius\Sim_Results\Compilations</returns>
        private static string GetCompilationFolder()
        {
            // The folder is created on demand so the engine's output folder exists before it runs.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                 @"Solrotec\Arius\Sim_Results\Compilations");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => Guid);
            serializer.Serialize(() => Name);
            serializer.Serialize(() => Description);
            serializer.Serialize(() => OutputIterations);
            serializer.Serialize(() => CompilationType);
            serializer.Serialize(() => Premiums);
            SerializeFilesAndWeights(serializer, isLoading);
            // The stored keys match the engine element names used in SetElements.
            serializer.Serialize(() => CorrelationMatrix, "CorrCoefMatrix");
            serializer.Serialize(() => DOFreedom, "tDistDoF");

            // save tables
            LOBAggr_UnpaidTable         .SerializeDirect(serializer, isLoading);
            LOBAggr_CDRTable            .SerializeDirect(serializer, isLoading);
            LOBAggr_LossRatioTable      .SerializeDirect(serializer, isLoading);
            LOBAggr_IncrementalsTriangle.SerializeDirect(serializer, isLoading);
            LOBAggr_CashFlow            .SerializeDirect(serializer, isLoading);
            LOBAggr_RunOff              .SerializeDirect(serializer, isLoading);
            LOBAggrGrph                 .SerializeDirect(serializer, isLoading);

            // After loading, only the cash flow table is recalculated; the other tables are
            // restored without a recalculation.
            if(isLoading)
            {
                LOBAggr_CashFlow.ReCalculate(false);
            }
        }

        private void SerializeFilesAndWeights(Serializer serializer, bool isLoading)
        {
            // When saving, the count comes from CsvFiles (0 if null); when loading, the serializer
            // overwrites n with the stored count before the arrays are sized.
            int n = CsvFiles?.Length ?? 0;
            serializer.Serialize(() => n, "NumberOfInputFiles");
            // On load both arrays are recreated at the stored length so the per-input serializers
            // below can write into their slots.
            if(isLoading)
            {
                CsvFiles = new string[n];
                WeightColumns = new double[n][];
            }

            for(int i = 0; i < n; i++)
            {
                // Each input's file name and weights are nested under "Input1", "Input2", ... to
                // match the 1-based names used in SetElements.
                CsvFileAndWeightSerializer s = new CsvFileAndWeightSerializer(this, i);
                serializer.Serialize(() => s, $"Input{i + 1}");
            }
        }

        /// <summary>
        /// Exposes one slot of CsvFiles and WeightColumns as properties so the serializer can read
        /// and write them as a single nested record.
        /// </summary>
        private class CsvFileAndWeightSerializer : ISpecialSerializer
        {
            private readonly CompilationModel model;
            private readonly int index;

            public CsvFileAndWeightSerializer(CompilationModel model, int index)
            {
                this.model = model;
                this.index = index;
            }

            public string InputFilename
            {
                // A null file name is saved as an empty string.
                get => model.CsvFiles[index] ?? string.Empty;
                set => model.CsvFiles[index] = value;
            }

            public double[] Weights
            {
                get => model.WeightColumns[index];
                set => model.WeightColumns[index] = value;
            }

            public void Serialize(Serializer serializer, bool isLoading)
            {
                serializer.Serialize(() => InputFilename);
                serializer.Serialize(() => Weights);
            }
        }
    }

    /// <summary>
    /// Exception to flag errors created from the dlls.
    /// </summary>
    public class MatlabError : Exception
    {
        public MatlabError(string message) : base(message) { }
    }
}
