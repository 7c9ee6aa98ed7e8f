/*
 * Tests two view-model jobs. SegmentRefViewModel builds a tree from a data source's profiles and
 * turns the splits picked in it into load requests. CompilationCollection refuses to delete a
 * compilation that another one uses as an input. States builds a one-field record set of state
 * codes. Profile builds a segment whose splits are an already completed task, with a DataRef under
 * the profile's name that the tree later looks it up by.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Solrotec.Data.Interfaces;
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
        /// One record per state, each holding a single value under the field "State".
        /// </summary>
        private static StringRecordSet States(params string[] states) => new StringRecordSet
        {
            FieldNames = new[] { "State" },
            Records = states.Select(s => new[] { s }).ToList(),
        };

        private static SegmentRef Profile(string name, params string[] states) => new SegmentRef
        {
            Name = name,
            DataRef = "api/SourceData/1/" + name,
            Splits = Task.FromResult(States(states)),
        };

        [Fact]
        public async Task Splits_picked_in_the_segment_tree_become_load_requests_of_their_profile()
        {
            var eager = Profile("Paid", "NY", "CA");
            eager.Segments.Add(Profile("PaidNorth", "NY"));
            int lazyLoads = 0;
            // SegmentRef2 loads its splits through LazySplits. The counter shows when the factory
            // actually runs.
            var lazy = new SegmentRef2 { Name = "Incurred", DataRef = "api/SourceData/1/Incurred" };
            lazy.LazySplits = new Lazy<Task<StringRecordSet>>(() => { lazyLoads++; return Task.FromResult(States("TX", "NY")); });
            var tree = new SegmentRefViewModel(false);

            // The class fields become the tree's dimensions. The refs become its roots, each with
            // its children.
            await tree.Load(new[] { new ClassField { Name = "State" }, new ClassField { Name = "Line" } }, new ISegmentRef[] { eager, lazy });

            Assert.Equal(new[] { "State", "Line" }, tree.GetDimensions());
            var paid = tree.Find(eager.DataRef);
            // Split rows expose IsSelected plus one property per dimension, Line included, even
            // though the records hold only State.
            Assert.Equal(new[] { "IsSelected", "State", "Line" }, paid.Splits.GetItemProperties(null).Cast<System.ComponentModel.PropertyDescriptor>().Select(p => p.Name));
            var incurred = tree.Find(lazy.DataRef);
            Assert.True(incurred.Splits.IsLazy);
            // Load leaves the lazy splits unread. Only DoLazyAction runs the factory, once.
            Assert.Equal(0, lazyLoads);
            await incurred.Splits.DoLazyAction();
            Assert.Equal(1, lazyLoads);

            paid.Splits[1].IsSelected = true;
            incurred.Splits[0].IsSelected = true;
            tree.Find("api/SourceData/1/PaidNorth").Splits[0].IsSelected = true;

            // GetSelected gives one request per segment that has picked splits, keyed here by
            // QueryRef, which is the segment's DataRef.
            var requests = tree.GetSelected().ToDictionary(r => r.QueryRef, r => r.SelectedSplits.Records.Single().Single());
            // Paid's split 1 is CA and Incurred's split 0 is TX. PaidNorth, a child of Paid, gives
            // its own request for NY.
            Assert.Equal(new Dictionary<string, string>
            {
                { eager.DataRef, "CA" },
                { "api/SourceData/1/PaidNorth", "NY" },
                { lazy.DataRef, "TX" },
            }, requests);
        }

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

            // When selecting a source, only the last picked split (CA) is kept. Otherwise both
            // picks are requested.
            Assert.Equal(requested, tree.GetSelected().Single().SelectedSplits.Records.Select(r => r[0]));
        }

        [Fact]
        public void A_compilation_another_compilation_takes_as_an_input_is_not_deleted()
        {
            var compilations = new CompilationCollection();
            var reserves = new CompilationModel { Name = "Reserves", CsvFiles = new[] { "a.csv" } };
            var total = new CompilationModel { Name = "Total" };
            compilations.Add(reserves);
            compilations.Add(total);
            // Total takes a plain CSV and Reserves' unique name as inputs, which makes Reserves a
            // dependency of Total.
            total.CsvFiles = new[] { CompilationModel.CreateCsvName("b.csv", "B"), reserves.GetUniqueNameAndCompilationName() };

            reserves.Delete(out var error);

            Assert.Equal("'Reserves' cannot be deleted: it is an input of 'Total'.", error);
            // The refused delete leaves both compilations in place.
            Assert.Equal(new[] { reserves, total }, compilations);

            total.Delete(out error);
            reserves.Delete(out error);

            // Once Total is gone, Reserves has no dependants, so its delete succeeds and reports
            // an empty error.
            Assert.Equal(string.Empty, error);
            Assert.Empty(compilations);
        }
    }
}
