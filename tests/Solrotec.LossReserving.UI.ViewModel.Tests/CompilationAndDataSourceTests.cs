/*
 * Tests how the segment tree turns the profile splits a user ticks into load requests, how a
 * triangle request to a local StatDataServer folds prior years into the first row and applies a
 * limit, and how a compilation used as another's input is kept from deletion. The two helpers
 * build profiles whose splits are one State column, already loaded, while SegmentRef2 instances
 * carry a lazy loader instead. Each tree test loads a SegmentRefViewModel with class fields and
 * profiles, ticks rows by index, then reads GetSelected, which gives one request per profile
 * holding its ticked splits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Solrotec.Data.Interfaces;
using Solrotec.Data.Net;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Xunit;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// Area D jobs that run without WPF: the segments picked from a data source's profiles for
    /// loading, and the project's compilation list. (Every stochastic and compilation result table
    /// derives from Table, whose GetTextDecoration names a PresentationCore type, so none of them
    /// loads under Mono.)
    /// </summary>
    public class CompilationAndDataSourceTests
    {
        /// <summary>
        /// Builds a one-column record set named State with one record per argument, in argument
        /// order; the row indexes the tests tick follow that order.
        /// </summary>
        private static StringRecordSet States(params string[] states) => new StringRecordSet
        {
            FieldNames = new[] { "State" },
            Records = states.Select(s => new[] { s }).ToList(),
        };

        /// <summary>
        /// An eager profile: its splits are a task that has already completed, unlike SegmentRef2's
        /// lazy loader. The DataRef is the shared prefix plus the name, which is what tree.Find
        /// looks up.
        /// </summary>
        private static SegmentRef Profile(string name, params string[] states) => new SegmentRef
        {
            Name = name,
            DataRef = "api/SourceData/1/" + name,
            Splits = Task.FromResult(States(states)),
        };

        [Fact]
        public async Task Splits_picked_in_the_segment_tree_become_load_requests_of_their_profile()
        {
            // Paid offers NY and CA, and its child PaidNorth offers NY alone; the child is reached
            // through Find by its own DataRef.
            var eager = Profile("Paid", "NY", "CA");
            eager.Segments.Add(Profile("PaidNorth", "NY"));
            // Counts calls to the lazy loader, so the test can show that Load does not fetch lazy
            // splits and that DoLazyAction fetches them once.
            int lazyLoads = 0;
            var lazy = new SegmentRef2 { Name = "Incurred", DataRef = "api/SourceData/1/Incurred" };
            lazy.LazySplits = new Lazy<Task<StringRecordSet>>(() => { lazyLoads++; return Task.FromResult(States("TX", "NY")); });
            var tree = new SegmentRefViewModel(false);

            // The tree gets two class fields though the records hold only State; the split grid
            // still shows a column for each field.
            await tree.Load(new[] { new ClassField { Name = "State" }, new ClassField { Name = "Line" } }, new ISegmentRef[] { eager, lazy });

            Assert.Equal(new[] { "State", "Line" }, tree.GetDimensions());
            var paid = tree.Find(eager.DataRef);
            // The grid's columns are a leading IsSelected check column, then the class fields in
            // the order given.
            Assert.Equal(new[] { "IsSelected", "State", "Line" }, paid.Splits.GetItemProperties(null).Cast<System.ComponentModel.PropertyDescriptor>().Select(p => p.Name));
            var incurred = tree.Find(lazy.DataRef);
            Assert.True(incurred.Splits.IsLazy);
            Assert.Equal(0, lazyLoads);
            // The lazy splits are TX then NY, so index 0 ticked below is TX.
            await incurred.Splits.DoLazyAction();
            Assert.Equal(1, lazyLoads);

            // Ticks index 1 of Paid (CA), index 0 of Incurred (TX) and index 0 of PaidNorth (NY):
            // one split per profile.
            paid.Splits[1].IsSelected = true;
            incurred.Splits[0].IsSelected = true;
            tree.Find("api/SourceData/1/PaidNorth").Splits[0].IsSelected = true;

            // Keyed by QueryRef, each request's single record's single value must be the ticked
            // state; Single throws if a request carries more than one split.
            var requests = tree.GetSelected().ToDictionary(r => r.QueryRef, r => r.SelectedSplits.Records.Single().Single());
            Assert.Equal(new Dictionary<string, string>
            {
                { eager.DataRef, "CA" },
                { "api/SourceData/1/PaidNorth", "NY" },
                { lazy.DataRef, "TX" },
            }, requests);
        }

        /// <summary>
        /// With selectingSource false both ticked splits go through; with true only CA, the split
        /// ticked second, stays, so picking a source segment keeps one split.
        /// </summary>
        [Theory]
        [InlineData(false, new[] { "NY", "CA" })]
        [InlineData(true, new[] { "CA" })]
        public async Task Picking_a_source_segment_keeps_one_split(bool selectingSource, string[] requested)
        {
            var tree = new SegmentRefViewModel(selectingSource);
            await tree.Load(new[] { new ClassField { Name = "State" } }, new ISegmentRef[] { Profile("Paid", "NY", "CA") });
            var splits = tree.Segments.Single().Splits;

            splits[0].IsSelected = true;
            splits[1].IsSelected = true;

            Assert.Equal(requested, tree.GetSelected().Single().SelectedSplits.Records.Select(r => r[0]));
        }

        // The load StartLoadingTriangles builds, against stubs/StatDataServer: the data set the
        // data manager lists, the descriptor, segment and limits it fetches, a split picked in the
        // segment tree, and LoadTriangleData's request for an all-prior first year with the
        // Total prior row and the limit the user gives.
        [Fact]
        public async Task Triangle_load_sums_the_years_before_the_first_into_its_prior_row()
        {
            // Per the row notes, with limit 60 and the Total prior row, NY's first year comes to
            // 7+40+60=107 and 3+50=53, the later years give 20 and 5, and the 999 row falls after
            // the evaluation date.
            var csv = Path.GetTempFileName();
            File.WriteAllText(csv, "AccDate,EvalDate,State,Paid\n" +
                "2008-05-01,2009-03-01,NY,7\n" +      // prior year, paid before 2010: first column
                "2009-06-01,2010-08-01,NY,40\n" +     // prior year, 8 months into 2010: first column
                "2009-02-01,2011-03-01,NY,3\n" +      // prior year, 15 months into 2010: second column
                "2010-03-01,2010-06-01,NY,100\n" +    // 2010, age 6: first column, capped at 60
                "2010-05-01,2011-02-01,NY,50\n" +     // 2010, age 14: second column
                "2011-04-01,2011-09-01,NY,20\n" +
                "2012-02-01,2012-11-01,NY,5\n" +
                "2009-07-01,2010-02-01,CA,30\n" +     // not picked: remainder
                "2009-01-01,2013-01-01,NY,999\n");    // after the evaluation date
            // The server runs locally under the token the source manager presents; its BaseUri is
            // the address passed to Get.
            using (var server = new StatDataServer.StatDataServer("tok"))
            {
                var source = new RemoteStatDataSourceManager(new ServerConnectionManager(), "tok", "KEY").Get(server.BaseUri.ToString());
                // Creates the source from the CSV: yearly accident periods, monthly evaluation
                // dates, State as class field and Paid as incremental measure, valued at the end
                // of 2012. The CSV is deleted right after, so later calls read only the server's
                // copy.
                Assert.True(await source.CreateAsync(csv, "Claims", new RecordDefinition
                {
                    DateFields = new[] { new PeriodField { Name = "AccDate", PeriodType = DatePeriodUnit.Year } },
                    DevelopmentDate = new PeriodField { Name = "EvalDate", PeriodType = DatePeriodUnit.Month },
                    ClassFields = new[] { new ClassField { Name = "State", FieldName = new[] { "State" } } },
                    DataFields = new[] { new DataField { Name = "Paid", Incremental = true } }
                }, new DateTime(2012, 12, 31), null));
                File.Delete(csv);

                var listed = (await source.FetchDataSourcesAsync()).Single();
                var dataSet = (await source.FetchDataSets(listed.Ref)).Single();
                // The data set spans the earliest AccDate and the latest EvalDate in the file, the
                // 999 row included, even though the request below drops that row.
                Assert.Equal((new DateTime(2012, 12, 31), new DateTime(2008, 5, 1), new DateTime(2013, 1, 1)), (dataSet.AsOf, dataSet.Base.Start.Value, dataSet.Dev.End.Value));
                var definition = await source.FetchDataDescriptorAsync(listed.Ref);
                var profiles = await source.FetchSegmentsAsync(listed.Ref);
                Assert.True(await source.HasLimit(listed.Ref));

                // The server's profiles give their splits lazily, so DoLazyAction runs before they
                // are read; NY precedes CA as in the file, so ticking index 0 picks NY.
                var tree = new SegmentRefViewModel(false);
                await tree.Load(definition.ClassFields, profiles);
                await tree.Segments.Single().Splits.DoLazyAction();
                var splits = tree.Segments.Single().Splits;
                Assert.Equal(new[] { "NY", "CA" }, splits.Select(s => s.Item.Single()));
                splits[0].IsSelected = true;
                var segment = tree.GetSelected().Single();

                // Three yearly base rows from 2010 with yearly development starting at 12 months;
                // HasAllPrior with the Total algorithm folds the years before 2010 into the first
                // row, and Limit 60 caps the 100 cell.
                var data = await source.FetchDataAsync(new DataRequest
                {
                    DataSourceRef = listed.Ref,
                    ValuationDate = dataSet.AsOf,
                    Shape = new ProjectConfig
                    {
                        HasAllPrior = true,
                        BaseDate = new DateTime(2010, 1, 1),
                        EvalDate = new DateTime(2012, 12, 31),
                        Base = new BaseAxisConfig { PeriodType = DatePeriodUnit.Year, Number = 3 },
                        Development = new DevAxisConfig { PeriodType = DatePeriodUnit.Year, First = 12 }
                    },
                    Measures = new[] { "Paid" },
                    QueryRef = segment.QueryRef,
                    Splits = segment.SelectedSplits,
                    HasLimit = true,
                    Limit = 60,
                    PriorRow = Prirebex.Model.Interface.PriorRowAlgorithm.Total.ToString()
                }, System.Threading.CancellationToken.None);

                // Reads a segment's single measure as a jagged array, one row per base year, each
                // later year one column shorter.
                double?[][] Cells(SegmentDataObject s) => s.Measures.Single().Developments.Select(r => r.ToArray()).ToArray();
                var ny = data.Segments.Single();
                // The split key's second entry carries the state value.
                Assert.Equal("NY", ny.SplitKey.Single()[1]);
                Assert.Equal(new[] { new double?[] { 107, 53, 0 }, new double?[] { 20, 0 }, new double?[] { 5 } }, Cells(ny));
                // 185 = 107+53+0+20+0+5: every NY amount but the 999 row, less the 40 the limit
                // cut from 100.
                Assert.Equal(185, Cells(ny).SelectMany(r => r).Sum());
                // Unpicked CA goes to the remainder: its 30, from a prior year paid within 2010,
                // lands in the first cell.
                Assert.Equal(new[] { new double?[] { 30, 0, 0 }, new double?[] { 0, 0 }, new double?[] { 0 } }, Cells(data.Remainder));
            }
        }

        /// <summary>
        /// A compilation listed by GetUniqueNameAndCompilationName among another's CSV inputs
        /// refuses deletion with the message below and leaves the collection as it was; once the
        /// consumer is deleted, the input deletes with an empty error and both leave the
        /// collection.
        /// </summary>
        [Fact]
        public void A_compilation_another_compilation_takes_as_an_input_is_not_deleted()
        {
            var compilations = new CompilationCollection();
            var reserves = new CompilationModel { Name = "Reserves", CsvFiles = new[] { "a.csv" } };
            var total = new CompilationModel { Name = "Total" };
            compilations.Add(reserves);
            compilations.Add(total);
            // Total's inputs are set after both are in the collection: a CSV name built by
            // CreateCsvName and the reference to Reserves.
            total.CsvFiles = new[] { CompilationModel.CreateCsvName("b.csv", "B"), reserves.GetUniqueNameAndCompilationName() };

            reserves.Delete(out var error);

            Assert.Equal("'Reserves' cannot be deleted: it is an input of 'Total'.", error);
            Assert.Equal(new[] { reserves, total }, compilations);

            total.Delete(out error);
            reserves.Delete(out error);

            Assert.Equal(string.Empty, error);
            Assert.Empty(compilations);
        }
    }
}
