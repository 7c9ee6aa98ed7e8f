/*
 * Tests that project defaults keep their content through their JSON serializers and import paths:
 * data defaults read from a file and applied to a segment's tables, exhibit default rules, the
 * external-factor CSV import and its error messages, Excel export choices, and the print window's
 * list through save, load and reordering, plus an imported Ultimate column applied to a segment.
 * Segments come from NewSegment over an XEngine project and the minimal Project class, and CSV
 * text goes through ImportCsv's temporary file. The Collection attribute puts the class in the
 * xUnit collection named XEngine, so its tests do not run in parallel with other tests in that
 * collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Newtonsoft.Json.Linq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.LossReserving.UI.ViewModel.Serialization;
using Solrotec.ReservePro.Services;
using Xunit;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// The project's data defaults, exhibit defaults, external factors and export choices as the
    /// project file and the import files keep them; data defaults applied to a segment (002's
    /// SegmentModel over the engine stand-in), and an imported column too; the print window's list.
    /// </summary>
    [Collection("XEngine")]
    public class ProjectDefaultsTests
    {
        /// <summary>
        /// Table id named by the saved defaults and by the later update.
        /// </summary>
        private const int Triangle = 101000016;

        [Fact]
        public void Data_defaults_read_from_the_project_file_fill_the_blank_cells_of_their_tables()
        {
            using (var segment = NewSegment("fill", new Project()))
            {
                var triangle = segment.GetInput(16);
                // One cell gets a value so it is not blank.
                triangle.Cumulative.SetValue(0, 0, 100);

                // Value 7 with AllCells false for that table, plus one segment id in the Segments
                // list.
                var saved = JToken.Parse("{ \"Tables\": { \"" + Triangle + "\": { \"Value\": 7, \"AllCells\": false } }, \"Segments\": [ \"" + Guid.Empty + "\" ] }");
                var defaults = FillBlanksSerializer.Deserialize(saved);
                // FillBlanks is asynchronous; Wait blocks until it has written the cells.
                SelectionAutomationProcessor.FillBlanks(segment, defaults).Wait();

                // With AllCells false the 100 stays and only blank cells, such as (1,0), get 7.
                Assert.Equal(100, triangle.Cumulative.GetValue(0, 0));
                Assert.Equal(7, triangle.Cumulative.GetValue(1, 0));
                Assert.Equal(new[] { Guid.Empty }, defaults.Segments);

                // A new set replaces the old one; it goes back to the file in the same form.
                defaults.Update(new[] { Tuple.Create(Triangle, 3.0, true) });
                // Serialized with null segments and parsed again, as a save and load of the file
                // would.
                var reloaded = FillBlanksSerializer.Deserialize(JToken.Parse(FillBlanksSerializer.Serialize(defaults, null).ToString()));
                SelectionAutomationProcessor.FillBlanks(segment, reloaded).Wait();

                // The tuple's true acts as AllCells: the reloaded default overwrites the 100 with
                // 3.
                Assert.Equal(3, triangle.Cumulative.GetValue(0, 0));
                // Segments is null because Serialize was given null.
                Assert.Null(reloaded.Segments);
            }
        }

        [Fact]
        public void Data_defaults_absent_from_the_enterprise_settings_are_none()
        {
            Assert.Empty(FillBlanksSerializer.Deserialize(JToken.FromObject(string.Empty)));
        }

        [Fact]
        public void Exhibit_defaults_keep_their_references_limits_and_segments_through_the_project_file()
        {
            // Selected nests a TailFactor reference inside a StatSummary one, Floor is NaN and
            // ClearManual combines two flags, so each must survive the JSON round trip.
            var rule = new ExhibitDefaultSelections
            {
                Selected = new ExhibitReference(ExhibitBlockType.StatSummary, 2, true, new ExhibitReference(ExhibitBlockType.TailFactor, 0)),
                Interpolated = new ExhibitReference(ExhibitBlockType.Interpolation, 1),
                Value = 1.05,
                Floor = double.NaN,
                Ceiling = 2,
                ClearManual = FactorType.Selected | FactorType.Interpolated
            };
            var segments = new[] { Guid.NewGuid() };
            // Two rules keyed 5 and 7, the second left at its defaults, written with one segment
            // id.
            var text = ExhibitDefaultSelectionSerializer.Serialize(new[] { Tuple.Create(5, rule), Tuple.Create(7, new ExhibitDefaultSelections()) }, segments).ToString();

            var data = ExhibitDefaultSelectionSerializer.Deserialize(JToken.Parse(text));
            var model = new ExhibitDefaultsModel();
            model.Update(data.Rules);

            // Rules come back in the order written, 5 first.
            var loaded = model.GetAll().First();
            Assert.Equal(5, loaded.Item1);
            // The read references are new objects, so they must compare equal as values, nested
            // reference included.
            Assert.Equal(rule.Selected, loaded.Item2.Selected);
            Assert.Equal(rule.Interpolated, loaded.Item2.Interpolated);
            // Assert.Equal on doubles counts NaN as equal to NaN, since double.Equals does, so
            // this checks the floor came back as NaN.
            Assert.Equal(new[] { 1.05, double.NaN, 2 }, new[] { loaded.Item2.Value, loaded.Item2.Floor, loaded.Item2.Ceiling });
            Assert.Equal(rule.ClearManual, loaded.Item2.ClearManual);
            Assert.Equal(segments, data.Segments);

            // Saving the dialog's set replaces every rule.
            model.Update(data.Rules.Skip(1));
            // Update replaces the whole set rather than merging, leaving only rule 7.
            Assert.Equal(new[] { 7 }, model.GetAll().Select(r => r.Item1));
        }

        [Fact]
        public void External_factors_file_gives_one_library_per_name_with_its_sets()
        {
            // Columns are library, segment, exhibit, number of periods, period length and first
            // period, then one column per factor.
            var libraries = ImportCsv(
                "Library Name,Segment,Exhibit Name,Number Periods,Period Length,First Period,1,2,3",
                "Lib A,Auto,Paid Loss,3,Year,12,1.5,,1.1",
                "Lib B,Home,Paid Loss,2,HalfYear,6,1.3,1.2,9",
                "Lib A,Home,Incurred Loss,1,Quarter,3,1.2");

            // Rows group by library name in first-seen order; the two Lib A rows become one
            // library with two sets.
            Assert.Equal(new[] { "Lib A", "Lib B" }, libraries.Select(l => l.Name));
            // SourceFile keeps the imported path and Comments the third argument of the import.
            Assert.All(libraries, l => Assert.EndsWith(".csv", l.SourceFile));
            Assert.All(libraries, l => Assert.Equal("imported", l.Comments));
            var auto = libraries[0].ExternalFactorsSets[0];
            Assert.Equal("Lib A - Auto", auto.FriendlyName);
            Assert.Equal("Paid Loss", auto.ExhibitName);
            // The empty factor cell reads as NaN.
            Assert.Equal(new[] { 1.5, double.NaN, 1.1 }, auto.ExternalFactors.ExternalFactorsValues);
            Assert.Equal("Incurred Loss", libraries[0].ExternalFactorsSets[1].ExhibitName);
            // Number Periods says how many factors the set has; the period length is kept as the
            // project settings name it.
            var home = libraries[1].ExternalFactorsSets.Single();
            // The Lib B row has three factors but Number Periods 2, so 1.3 and 1.2 are kept and 9
            // is dropped.
            Assert.Equal(new[] { 1.3, 1.2 }, home.ExternalFactors.ExternalFactorsValues);
            // HalfYear in the file is stored as Half Year.
            Assert.Equal("Half Year", home.PeriodLength);
            Assert.Equal(6, home.FirstPeriod);
        }

        [Theory]
        [InlineData("Lib,Seg,Exh,3,Year", "at least 6 fields. Line: 2")]
        [InlineData("Lib,Seg,Exh,0,Year,12,1", "Line: 2, Field: 4")]
        [InlineData("Lib,Seg,Exh,1,Week,12,1", "Line: 2, Field: 5")]
        [InlineData("Lib,Seg,Exh,1,Year,13,1", "Line: 2, Field: 6")]
        [InlineData("Lib,Seg,Exh,2,Year,12,1,x", "Line: 2 Field: 8")]
        public void External_factors_line_in_error_is_refused_with_its_place(string line, string place)
        {
            // Assert.Throws requires exactly ArgumentException, not a derived type.
            var ex = Assert.Throws<ArgumentException>(() => ImportCsv("Library Name,Segment,Exhibit Name,Number Periods,Period Length,First Period,1,2", line));
            Assert.Contains(place, ex.Message);
        }

        [Fact]
        public void Export_to_Excel_choices_are_kept_in_the_project_file()
        {
            var segments = new[] { Guid.NewGuid(), Guid.NewGuid() };
            var text = ExportToExcelOptionsSelectionSerializer.Serialize(Export.ExportToExcelFormattingOption.WithoutFormatting, segments).ToString();

            var loaded = ExportToExcelOptionsSelectionSerializer.Deserialize(JToken.Parse(text));

            Assert.Equal(Export.ExportToExcelFormattingOption.WithoutFormatting, loaded.FormattingOption);
            Assert.Equal(segments, loaded.Segments);
        }

        [Fact]
        public void Print_list_file_loads_into_the_print_window_and_its_page_setup_stays_first()
        {
            // Unique temp file, deleted in finally even when an assertion fails.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".aplst");
            try
            {
                // The saved list holds a page number, a page break and a print level, with no page
                // setup.
                Printing.PrintingHelper.SavePrintList(file, new PrintingItem[] { new PrintingNextPageNumberItem(5), new PrintingPageBreakItem(), new PrintingNextPrintLevelItem(2) });
                var list = new Printing.PrintingToFileViewModel(new ProjectController(), null);
                list.LoadPrintingList(file);

                // The file had no page setup: the list gets one at the top.
                var items = list.PrintingItems.ToList();
                Assert.Equal(new[] { typeof(PrintingPageSetupCompositeItem), typeof(PrintingNextPageNumberItem), typeof(PrintingPageBreakItem), typeof(PrintingNextPrintLevelItem) },
                    items.Select(i => i.PrintingItem.GetType()));
                // The inserted page setup is the same object the list hands out for it.
                Assert.Same(items[0].PrintingItem, list.GetPrintingPageSetupCompositeItem());

                // items[1] moves to index 3, the end: order 0, 1, 2, 3 becomes 0, 2, 3, 1.
                list.MovePrintingItemDown(3, new List<Printing.IPrintingItemViewModel> { items[1] });
                Assert.Equal(new[] { items[0], items[2], items[3], items[1] }, list.PrintingItems);
                // Moving items[1] and items[3] up to index 1 keeps their current list order, not
                // the order passed: 0, 2, 3, 1 becomes 0, 3, 1, 2.
                list.MovePrintingItemUp(1, new List<Printing.IPrintingItemViewModel> { items[1], items[3] });
                Assert.Equal(new[] { items[0], items[3], items[1], items[2] }, list.PrintingItems);
                // Dragging the page setup along does not move it.
                list.MovePrintingItemsUnderSelectedItem(null, new List<Printing.IPrintingItemViewModel> { items[0], items[3] });
                Assert.Equal(new[] { items[0], items[1], items[2], items[3] }, list.PrintingItems);

                items[2].IsSelected = true;
                var directive = new Printing.PrintingDirectiveItemViewModel(new PrintingPageBreakItem());
                // The directive goes right after the selected item: items[2] is at index 2, so the
                // directive lands at 3.
                list.AddPrintingDirective(directive);
                Assert.Equal(3, list.PrintingItems.IndexOf(directive));

                list.SavePrintingList(file);
                // Removing every item keeps the page setup, and a list holding only that has
                // nothing printable.
                list.RemovePrintingItemCommand.Execute(list.PrintingItems);
                Assert.Equal(new[] { items[0] }, list.PrintingItems);
                Assert.False(list.HasPrintableItems());

                list.LoadPrintingList(file);
                // Loading replaces the list rather than adding to it: five items, one page setup
                // and the four saved after it.
                Assert.Equal(5, list.PrintingItems.Count);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void An_imported_ultimate_column_reaches_a_segment_without_summary_reports()
        {
            const int ultimate = 101000025;
            using (var segment = NewSegment("ultimate", new Project()))
            {
                // A row-shaped input table; the collector is built for this one field.
                var field = new DataProcessing.DataFieldDescriptor
                {
                    TableRef = new Belnevan.Client.Common.CatalogItem(ultimate, "Ultimate", DataObjectType.Input),
                    TableDef = new TableDefinition { Shape = ValueShape.Row },
                };
                var collector = new DataProcessing.TableDataCollectorFactory(5, 5).Create(field);
                // A single record holding the value as text, which the collector must read as the
                // number 1000.
                var record = new System.Data.DataTable();
                record.Columns.Add("Value");
                record.Rows.Add("1000");
                using (var reader = record.CreateDataReader())
                {
                    // Read moves the reader onto the one row before ReadRecord takes it.
                    reader.Read();
                    collector.ReadRecord(reader, 0, null);
                }

                // Apply writes into the segment even though Project turns summary reports off.
                collector.Apply(segment);
                Assert.Equal(1000, segment.GetInput(ultimate).Cumulative.GetValue(0, 0));
            }
        }

        /// <summary>
        /// Builds a segment over a new engine project tagged per test; callers dispose it with
        /// using.
        /// </summary>
        private static SegmentModel NewSegment(string tag, IProjectModel project)
        {
            var engineProject = XEngine.Create(5, 12, 2015, 12, 5, 12, 12, 12, false);
            engineProject.Tag = tag;
            return new SegmentModel(engineProject, project);
        }

        /// <summary>
        /// Writes the lines to a unique temp csv and imports it into an empty library list with the
        /// comment imported; the file is deleted even when the import throws, as the error tests
        /// need.
        /// </summary>
        private static List<ExternalFactorsLibrary> ImportCsv(params string[] lines)
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            File.WriteAllLines(file, lines);
            try
            {
                return new ExternalFactorsImporter().ImportExternalFactorsLibrary("me", file, "imported", new List<ExternalFactorsLibrary>());
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// The project as a segment model sees it.
        /// </summary>
        private class Project : IProjectModel
        {
            /// <summary>
            /// Every input is reported with Triangle shape.
            /// </summary>
            public ValueShape GetInputShape(int id) => ValueShape.Triangle;
            public ExposurePeriodType ExposureType => ExposurePeriodType.All.First();
            /// <summary>
            /// Never emits, so no property change reaches the segment.
            /// </summary>
            public IObservable<string> PropertyObservable => Observable.Never<string>();
            public string CompanyName => string.Empty;
            /// <summary>
            /// Summary reports are off, the case the imported-column test names.
            /// </summary>
            public bool SummaryReportsEnabled => false;
            public int ExposurePeriod => 12;
            public string GetDefaultFootnote(int id) => null;
            public bool HasCustomFootnotes(int id) => false;
            public void SetFootnote(ISegmentModel segment, int id, string footnote, bool global) { }
            public void SetSummaryReportMethods(ITableReference tableRef, SummaryReportOptions options) { }
            /// <summary>
            /// Every historical factor passes the filter.
            /// </summary>
            public bool HistoryFilter(HistoricalFactor arg) => true;
            public bool ShouldSuppressStatistics(int id) => false;
            public ISegmentCalculationEngine GetCalculationEngine(CalculatedSegmentDefinition definition) => null;
            public ISegmentModel GetSegment(Guid segmentGuid) => null;
            public bool FdaDisplayTotals(int id) => false;
            public StatOptions GetExhibitTypesStatistics(ExhibitType exhibitType) => new StatOptions { Stats = new List<StatItem>() };
            public Dictionary<int, IList<string>> GetFormulaDrivenAssumptionDependencies(int id) => new Dictionary<int, IList<string>>();
            public string LookupSegmentName(string segmentid) => segmentid;
            public void PushWeightsToXEngine() { }
        }
    }
}
