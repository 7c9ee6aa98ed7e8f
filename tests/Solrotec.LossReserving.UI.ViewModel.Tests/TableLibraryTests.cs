using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Templates;
using Solrotec.ReservePro.Services;
using Xunit;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// The table library: formula text read by the lexer and parser, and library templates merged
    /// into a workspace through the ObjectDefinitionManager over the engine stand-in.
    /// </summary>
    public class TableLibraryFormulaTests
    {
        [Fact]
        public void Formula_text_becomes_table_references_numbers_and_operators()
        {
            var formula = TableTemplateBase.ParseExpression("\"Paid Loss (SDF)\" * 2 ^ (1.5 - .5) \u00b1% 3e2");

            Assert.Equal(new[] { "Paid Loss", "*", "2", "^", "(", "1.5", "-", ".5", ")", "\u00b1%", "3e2" }, formula.Select(t => t.User));
            // Only the quoted name is left for the namespace to resolve, with the category its
            // suffix names.
            Assert.Null(formula[0].FixedToken);
            Assert.Equal(DataObjectCategory.Claim, formula[0].Category);
            Assert.All(formula.Skip(1), t => Assert.Same(t, t.FixedToken));
        }

        [Theory]
        [InlineData("\"Paid\" *")]
        [InlineData("(1 + 2")]
        [InlineData("-1")]
        [InlineData("2 3")]
        [InlineData("\"Paid")]
        [InlineData("")]
        public void Formula_with_a_syntax_error_is_refused_with_the_parser_message(string text)
        {
            var ex = Assert.Throws<ArgumentException>(() => TableTemplateBase.ParseExpression(text));
            Assert.StartsWith("line 1:", ex.Message);
        }
    }

    [Collection("XEngine")]
    public class TableLibraryMergeTests
    {
        [Fact]
        public void Tables_added_and_deleted_are_announced_to_catalogue_listeners()
        {
            using (XEngine.Create(5, 12, 2015, 12, 5, 12, 12, 12, false))
            {
                var odm = new ObjectDefinitionManager();
                var updates = new List<CatalogUpdate>();
                using (odm.CatalogUpdated.Subscribe(updates.Add))
                {
                    var claims = odm.CreateNewArray(501, "Claims", "CLM", ValueShape.Node, DisplayType.None, 0, new List<FormulaToken>(), false, true);
                    Assert.True(odm.FdaDisplayTotals(claims.Id));
                    Assert.Equal(claims.Id, odm.FindExisting("Claims", DataObjectType.Input).Id);
                    Assert.True(odm.DeleteObject(claims.Id, new Dictionary<int, IList<string>>()));

                    Assert.Equal(new[] { "Added", "Deleted" }, updates.Select(u => u.UpdateType.ToString()));
                    Assert.All(updates, u => Assert.Equal(claims.Id, u.Reference.RPID));
                    Assert.Null(odm.FindExisting("Claims", DataObjectType.Input));
                }
            }
        }

        [Fact]
        public void User_table_definitions_carry_their_catalogue_type_and_requested_shape()
        {
            using (XEngine.Create(5, 12, 2015, 12, 5, 12, 12, 12, false))
            {
                var odm = new ObjectDefinitionManager();
                var node = odm.CreateNewArray(501, "Claims", "CLM", ValueShape.Node, DisplayType.None, 0, new List<FormulaToken>(), false);
                var exhibit = odm.CreateNewExhibit(502, "Claims development", "CLD", DisplayType.None, -1, true, new List<FormulaToken>(), ExhibitType.Development);

                Assert.Equal(ValueShape.Node, odm.GetTableDefinition(node.Id).Shape);
                // The editor (UserInputDefinitionVM.LoadExisting, a WPF class) opens a table only
                // when its definition carries the type its catalogue entry names.
                Assert.All(new[] { node, exhibit }, table => Assert.Equal(table.DataObjectType, odm.GetTableDefinition(table.Id).TableType));
            }
        }

        [Fact]
        public void Stochastic_input_lists_of_a_new_project_read_the_catalogue_folders_by_name()
        {
            using (var project = XEngine.Create(4, 12, 2016, 12, 4, 12, 12, 12, false))
            {
                var odm = new ObjectDefinitionManager();
                odm.CreateNewArray(501, "Claims", "CLM", ValueShape.Cumulative_upper_triangular, DisplayType.None, 0, new List<FormulaToken>(), false);
                // The mapper's list building (its public path needs the WPF ProjectViewModel):
                // "Triangles" with "Input Triangles", "Method Data" and "User Defined", and
                // "Selected Ultimates" with "Current Ultimates", as InputTableVM also reads them.
                var mapper = new StochasticTableMapper(null);
                typeof(StochasticTableMapper).GetMethod("PrepareAvalableTables", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mapper, new object[] { odm });

                // The mapper's defaults: the cumulative triangles 16, 11 and 19, the columns 7 and
                // 41 among the inputs and the ultimates 24 and 26.
                Assert.Equal(new int?[] { 16, 11, 19, 501 }.OrderBy(i => i), mapper.AvailableTriangles.Select(t => t.Id).OrderBy(i => i));
                Assert.Subset(new HashSet<int?>(mapper.AvailableColumns.Select(t => t.Id)), new HashSet<int?> { 7, 41, 24, 26 });
                // The incurred triangle keeps what is written to it.
                project.SetCumulativeData(101000011, new TableArrayAdapter(new double[,] { { 100, 150, 170, 175 }, { 110, 160, 180, 0 }, { 120, 170, 0, 0 }, { 130, 0, 0, 0 } }));
                Assert.Equal(150, project.GetCumulativeData(101000011)[0, 1]);
                var root = odm.GetCatalogRoot();
                // ZentaBexFacade's sections, and the ultimates 23 to 27 where 031 takes them.
                Assert.All(new[] { "Triangles", "Selected Ultimates", "Selecteds", "Exhibits", "Methods", "Reports" }, name => Assert.Single(root.Children, c => c.Name == name));
                Assert.Equal(new[] { 23, 24, 25, 26, 27 }, root.Children.Single(c => c.Name == "Selected Ultimates")["Current Ultimates"].Children.Select(c => c.DisplayId));
            }
        }

        private const string ExhibitTemplate = "{{ exhibits: [ {{ id: {0}, name: 'Claims development', shortName: '{1}', exhibitType: 'Development', factors: {2} }} ] }}";

        [Theory]
        // Dropping the factors of an exhibit that has them loses data: reported, not applied.
        [InlineData(501, "CLD", false, "SDFs will be lost", "CLD")]
        // A new abbreviation is only a warning: reported and applied.
        [InlineData(501, "CLD2", true, "Abbreviated name changed to 'CLD2'", "CLD2")]
        // A new table may not take the name of another one: nothing is created.
        [InlineData(502, "CLX", true, "Name conflicts with table", "CLD")]
        public void Library_template_is_checked_against_the_workspace_before_it_is_applied(int id, string shortName, bool factors, string problem, string storedShortName)
        {
            using (XEngine.Create(5, 12, 2015, 12, 5, 12, 12, 12, false))
            {
                var odm = new ObjectDefinitionManager();
                var existing = odm.CreateNewExhibit(501, "Claims development", "CLD", DisplayType.None, -1, true, new List<FormulaToken>(), ExhibitType.Development);
                var processor = new TemplateProcessor(odm);

                Assert.Equal(1, processor.SetUdoLibraryTemplate(JObject.Parse(string.Format(ExhibitTemplate, id, shortName, factors ? "true" : "false"))));
                var errors = processor.MergeTemplate();

                Assert.StartsWith(problem, Assert.Single(errors).Message);
                var stored = odm.GetTableDefinition(existing.Id);
                Assert.Equal(storedShortName, stored.ShortName);
                Assert.True(stored.HasSDF);
                if (id != 501)
                {
                    Assert.Null(odm.GetCatalogEntry(id, DataObjectType.Exhibit));
                }
            }
        }
    }
}
