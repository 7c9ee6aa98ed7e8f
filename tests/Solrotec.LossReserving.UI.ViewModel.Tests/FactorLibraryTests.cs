/*
 * Tests a project's historical and external factor libraries through a view model and segment
 * assembled by reflection instead of by their constructors. NewProject defines one development
 * exhibit, builds the bare ProjectViewModel and Segment, and ties the segment's model to an
 * adapter over the segment's own external sets. Each test then works on the view model, segment
 * and exhibit it returns. Tests whose code looks up project settings or the project through
 * ObjectManager register them before the call under test and unregister them in finally, so an
 * assertion failure still leaves the shared registry as it found it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.ReservePro.Services;
using Xunit;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// Historical and external factor libraries of a project with one segment over the engine
    /// stand-in. ProjectViewModel's and Segment's constructors name WPF types, which Mono lacks, so
    /// both are built bare with the members these jobs read; the segment's model is 002's own.
    /// </summary>
    [Collection("XEngine")]
    public class FactorLibraryTests
    {
        /// <summary>
        /// Private instance members set below by reflection; the nested adapter's constructor
        /// lookup adds Public to these flags.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Returns the view model, its single segment named North, and exhibit 501 as the segment's
        /// model holds it.
        /// </summary>
        private static (ProjectViewModel, Segment, IExhibitModel) NewProject(Solrotec.ReservePro.ObjectModel.Project project)
        {
            var odm = new ObjectDefinitionManager();
            // The exhibit is defined in the same manager that lazyOdm is later set to return.
            var exhibit = odm.CreateNewExhibit(501, "Claims development", "CLD", DisplayType.None, -1, true, new List<FormulaToken>(), ExhibitType.Development);
            // GetUninitializedObject runs no constructor and no field initializer, so every member
            // the tests read is assigned by hand after this.
            var pvm = (ProjectViewModel)FormatterServices.GetUninitializedObject(typeof(ProjectViewModel));
            // Called by reflection because the method is private and the skipped constructor never
            // ran it.
            typeof(ProjectViewModel).GetMethod("RecyclePropertyObservable", Private).Invoke(pvm, null);
            // The lazy wrapper hands back this same manager, so the exhibit defined above is
            // reachable through the view model.
            typeof(ProjectViewModel).GetField("lazyOdm", Private).SetValue(pvm, new Lazy<ObjectDefinitionManager>(() => odm));
            // An empty dictionary keyed by scale, then by valuation date and type; left unset it
            // would be null.
            pvm.HistoricalFactorsLibraryDictionary = new Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>>();
            var segment = (Segment)FormatterServices.GetUninitializedObject(typeof(Segment));
            // The segment hands its sets to the exhibits as Segment.InitModels does.
            var sets = Activator.CreateInstance(typeof(Segment).GetNestedType("ExternalFactorsLibraryAdapter", BindingFlags.NonPublic), Private | BindingFlags.Public, null, new object[] { segment }, null);
            // The adapter is passed as the model's series library.
            var model = new SegmentModel(project, pvm, (Prirebex.Model.Interface.ISeriesLibrary)sets);
            typeof(Segment).GetField("segmentModel", Private).SetValue(segment, model);
            // Starts empty; the commit in the mapping test is what fills it.
            typeof(Segment).GetField("_externalFactorsSets", Private).SetValue(segment, new ObservableCollection<ExternalFactorsSet>());
            // North is the first key of the parsed historical factor result.
            segment.Name = "North";
            // Segments is assigned by reflection, making this segment the project's only one.
            typeof(ProjectViewModel).GetProperty("Segments").SetValue(pvm, new ObservableCollection<Segment> { segment });
            // The exhibit is fetched from the segment model, so tests act on the model's instance
            // and not the definition returned above.
            return (pvm, segment, model.GetExhibit(exhibit.Id));
        }

        [Fact]
        public void Historical_factors_export_is_read_back_by_the_import()
        {
            // Each test runs inside its own engine instance, disposed when the using block ends.
            using (var project = XEngine.Create(5, 12, 2015, 12, 5, 12, 12, 12, false))
            {
                var (pvm, _, exhibit) = NewProject(project);
                // HistoricalFactorsType's aliases make Type.ToString() "SelectedFactors" under Mono.
                exhibit.InitializeHistory(new[] { new HistoricalFactor { Type = HistoricalFactorsType.Selected, ValuationDate = new DateTime(2019, 12, 31), NumberOfDevelopmentPeriods = 2, LengthOfDevelopmentPeriod = 12, FirstPeriod = 12, Factors = new double?[] { 1.5, 1.2 } } });
                // GetTempFileName creates an empty file, which the export overwrites and finally
                // deletes.
                var file = Path.GetTempFileName();
                var settings = new ProjectSettings(pvm, null);
                try
                {
                    pvm.ExportFactorsWithData(file);
                    // The import reads the exposure type from the registered project settings.
                    ObjectManager.Instance.Register(settings, "");
                    // The result is indexed by segment name, then exhibit name; Assert.Single also
                    // fails if the round trip dropped or duplicated the factor.
                    var read = Assert.Single(pvm.ParseHistoricalFactorFile(file)["North"]["Claims development"]);

                    // One tuple comparison checks type, valuation date, period length and first
                    // period; the number of periods is not compared.
                    Assert.Equal((HistoricalFactorsType.Selected, new DateTime(2019, 12, 31), 12, 12), (read.Type, read.ValuationDate, read.LengthOfDevelopmentPeriod, read.FirstPeriod));
                    // The nullable factors come back in order, 1.5 then 1.2.
                    Assert.Equal(new double?[] { 1.5, 1.2 }, read.Factors);
                }
                finally
                {
                    // Unregistering in finally removes the settings even when an assertion above
                    // fails.
                    ObjectManager.Instance.UnRegister(settings);
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void Historical_factors_export_of_a_project_with_none_writes_the_header_only()
        {
            using (var project = XEngine.Create(5, 12, 2015, 12, 5, 12, 12, 12, false))
            {
                var (pvm, _, _) = NewProject(project);
                var file = Path.GetTempFileName();
                try
                {
                    pvm.ExportFactorsWithData(file);

                    // With no historical factors the file is exactly the header line, with its
                    // mixed spacing after commas and its trailing comma.
                    Assert.Equal(new[] { "Library Name, Segment, Exhibit Name, Valuation Date, SDF Type,Number Periods,Period Length,First Period," }, File.ReadAllLines(file));
                }
                finally
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void External_factors_mapper_opens_for_a_project_with_no_segments()
        {
            using (var project = XEngine.Create(5, 12, 2015, 12, 5, 12, 12, 12, false))
            {
                var (pvm, _, _) = NewProject(project);
                pvm.ID = Guid.NewGuid().ToString();
                // Replacing Segments after NewProject leaves the project with no segments at all.
                typeof(ProjectViewModel).GetProperty("Segments").SetValue(pvm, new ObservableCollection<Segment>());
                // Registered under a fresh ID so the mapper can look the project up.
                ObjectManager.Instance.Register(pvm, "");
                try
                {
                    var mapper = new ExternalFactorsSetsToSegmentMapperVM(new ExternalFactorsLibrary { Name = "Industry" });

                    // No segments gives an empty mapper list, not an exception.
                    Assert.Empty(mapper.SegmentMappers);
                }
                finally
                {
                    ObjectManager.Instance.UnRegister(pvm);
                }
            }
        }

        [Fact]
        public void Mapped_external_factor_sets_reach_the_segment_on_commit_and_its_exhibit()
        {
            using (var project = XEngine.Create(5, 12, 2015, 12, 5, 12, 12, 12, false))
            {
                var (pvm, segment, exhibit) = NewProject(project);
                pvm.ID = Guid.NewGuid().ToString();
                // A set checks its ages against the registered project settings (annual, first age 12).
                var settings = new ProjectSettings(pvm, null);
                ObjectManager.Instance.Register(settings, "");
                var library = new ExternalFactorsLibrary { Name = "Industry" };
                // Year and first period 12 agree with the annual settings registered above; the
                // set holds two values.
                var paid = new ExternalFactorsSet(library) { Name = "Paid", ExhibitName = "Claims development", PeriodLength = "Year", FirstPeriod = 12 };
                paid.ExternalFactors.ExternalFactorsValues.AddRange(new[] { 1.5, 1.2 });
                library.ExternalFactorsSets.Add(paid);
                // A second set with no factors that stays unselected, so only Paid is mapped.
                library.ExternalFactorsSets.Add(new ExternalFactorsSet(library) { Name = "Incurred", ExhibitName = "Claims development" });
                // The mapper finds the project as the window's view model does.
                ObjectManager.Instance.Register(pvm, "");
                try
                {
                    // Before the commit the exhibit has no external factor rows.
                    Assert.Equal(0, exhibit.GetBlockLength(ExhibitBlockType.ExternalFactors));
                    var mapper = new ExternalFactorsSetsToSegmentMapperVM(library);
                    // Friendly names join library and set names as "Industry - Paid".
                    mapper.ExternalFactorsSetsFriendlyNames.Single(n => n.FriendlyName == "Industry - Paid").IsSelected = true;
                    mapper.MapAllCommand.Execute(null);
                    // Mapping only stages the choice; the segment's sets are unchanged until the
                    // commit.
                    Assert.Empty(segment.ExternalFactorsSets);

                    mapper.CommitCommand.Execute(null);
                    Assert.Equal(new[] { "Industry - Paid" }, segment.ExternalFactorsSets.Select(s => s.FriendlyName));
                    // Deterministic Settings' OK refreshes the open exhibit, which shows the set on
                    // its own ages, as given.
                    typeof(ProjectViewModel).GetProperty("StatisticsVisibilityDictionary").SetValue(pvm, new Dictionary<int, bool>());
                    pvm.UpdateStatisticsVisibility(new Tuple<int, bool>[0]);
                    Assert.Equal("Industry - Paid", exhibit.GetTitle(ExhibitBlockType.ExternalFactors, 0));
                    // Row 0 of the external factor block, columns 0 and 1, holds the set's 1.5 and
                    // 1.2.
                    Assert.Equal(new[] { 1.5, 1.2 }, new[] { 0, 1 }.Select(i => exhibit.GetValue(ExhibitBlockType.ExternalFactors, 0, i).Value));
                }
                finally
                {
                    // Both registrations are removed in finally, in reverse order of registering.
                    ObjectManager.Instance.UnRegister(pvm);
                    ObjectManager.Instance.UnRegister(settings);
                }
            }
        }
    }
}
