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
    /// The Table Library over the engine stand-in: user tables whose formulas name an input and an
    /// assumption, written as the export writes table names (the root name space; the export's
    /// formula writer itself needs the WPF-bound FormulaBuilderVM) and imported into another new
    /// project.
    /// </summary>
    [Collection("XEngine")]
    public class UdoLibraryFormulaReferenceTests
    {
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
