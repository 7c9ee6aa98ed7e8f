using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel.Templates;
using Solrotec.ReservePro.Services;
using Xunit;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// The Table Library over the engine stand-in: the formula shapes its shape rule compares, and
    /// a user-table library exported from one new project merged into another, with the formula
    /// references of its tables.
    /// </summary>
    [Collection("XEngine")]
    public class FormulaShapeAndUdoLibraryTests
    {
        [Theory]
        // A triangle gives TwoD, which a new input table (OneDRightAlign) takes.
        [InlineData(101000016, false, ValueShape.TwoD)]
        // A column is Column only when a Column table asks (requestRow), else OneD.
        [InlineData(101000041, false, ValueShape.OneD)]
        [InlineData(101000041, true, ValueShape.Column)]
        [InlineData(101000801, false, ValueShape.Row)]
        [InlineData(0, false, ValueShape.Scalar)]
        public void Formula_shape_is_given_in_the_shapes_the_table_library_compares(int refId, bool requestRow, ValueShape expected)
        {
            using (XEngine.Create(4, 12, 2016, 12, 4, 12, 12, 12, false))
            {
                var formula = new List<FormulaToken> { refId == 0 ? new FormulaToken("3") : new FormulaToken("T", refId, DataObjectCategory.Claim), new FormulaToken("*"), new FormulaToken("2") };

                Assert.Equal(expected, new ObjectDefinitionManager().GetFormulaShape(formula, requestRow));
            }
        }

        [Fact]
        public void User_table_library_of_one_new_project_merges_into_another_with_no_problem()
        {
            Newtonsoft.Json.Linq.JObject library;
            using (XEngine.Create(4, 12, 2016, 12, 4, 12, 12, 12, false))
            {
                var odm = new ObjectDefinitionManager();
                odm.CreateNewArray(501, "Claims", "CLM", ValueShape.Cumulative_upper_triangular, DisplayType.None, 0, new List<FormulaToken>(), false);
                // The export holds the fixed tables 801, 802 and 803 too (their index is above 500).
                library = new TemplateProcessor(odm).GetUdoLibraryTemplate();
            }
            using (XEngine.Create(4, 12, 2016, 12, 4, 12, 12, 12, false))
            {
                var odm = new ObjectDefinitionManager();
                var processor = new TemplateProcessor(odm);
                processor.SetUdoLibraryTemplate(library);

                Assert.Empty(processor.PreviewMerge(true));
                Assert.Empty(processor.MergeTemplate());
                Assert.NotNull(odm.FindExisting("Claims", DataObjectType.Input));
            }
        }

        // User tables whose formulas name an input and an assumption, written as the export writes
        // table names (the root name space; the export's formula writer itself needs the WPF-bound
        // FormulaBuilderVM) and imported into another new project.
        [Fact]
        public void Formula_references_to_an_input_and_an_assumption_survive_export_and_import()
        {
            var file = Path.GetTempFileName();
            using (XEngine.Create(4, 12, 2016, 12, 4, 12, 12, 12, false))
            {
                var odm = new ObjectDefinitionManager();
                var root = new RootNameSpace(odm);
                // Each table as ExportInput writes it, its formula named by the export's name space.
                JObject Export(int id, string name, ValueShape shape, string source, int sourceId)
                {
                    var formula = new List<FormulaToken> { new FormulaToken(source, "DO" + sourceId), new FormulaToken("*"), new FormulaToken("2") };
                    odm.CreateNewArray(id, name, null, shape, DisplayType.None, 0, formula, false);
                    return new JObject { { "name", name }, { "id", id }, { "arrayType", "triangle" }, { "extendedShape", shape == ValueShape.Row ? "Row" : "Cumulative_upper_triangular" }, { "formula", root.GetUniqueName(formula[0]) + " * 2" } };
                }
                var inputs = new JArray(Export(501, "Paid x2", ValueShape.Cumulative_upper_triangular, "Table 16", 101000016), Export(502, "Rate x2", ValueShape.Row, "Table 801", 101000801));
                File.WriteAllText(file, new JObject { { "inputs", inputs } }.ToString());
            }
            using (XEngine.Create(4, 12, 2016, 12, 4, 12, 12, 12, false))
            {
                var odm = new ObjectDefinitionManager();
                var processor = new TemplateProcessor(odm);
                processor.ImportTemplate(file);

                Assert.Empty(processor.PreviewMerge(false));
                Assert.Empty(processor.MergeTemplate(false));
                Assert.Equal(101000016, odm.GetTableDefinition(odm.GetObjectId("Paid x2").Value).Formula[0].RefId);
                Assert.Equal(101000801, odm.GetTableDefinition(odm.GetObjectId("Rate x2").Value).Formula[0].RefId);
            }
            File.Delete(file);
        }
    }
}
