/*
 * Tests XMLLoader.ParseInput, which turns a flat XML list of tags into dictionaries.
 * "ProjectLevel" holds project tags, "Status" holds status tags when asked for, and each segment's
 * tags go under its lowercased prefix, such as "lob0001". Import rules, applied by default,
 * normalise flags and fill in missing method settings per segment. Unparsable input returns null
 * and raises one notification through TestEnvironment.
 */
using Xunit;

namespace Belnevan.Client.Common.Tests
{
    [Collection(EnvironmentCollection.Name)]
    public class XMLLoaderTests
    {
        /// <summary>
        /// Project tags, two status tags, and two segments. LOB0001 has method flags, a BF model
        /// and a GI2 tag; LOB0002 has only a sheet name.
        /// </summary>
        private const string Input =
            "<XML>" +
            "<ProjectName>Motor</ProjectName><ExposurePeriods>12</ExposurePeriods><AsOfDate>2021</AsOfDate>" +
            "<StatusFlag>1</StatusFlag><StatusMessage>done</StatusMessage>" +
            "<LOB0001_SheetName>Auto</LOB0001_SheetName>" +
            "<LOB0001_Method_PaidCL_EnableLimitIncHistorical>1</LOB0001_Method_PaidCL_EnableLimitIncHistorical>" +
            "<LOB0001_Method_PaidBF_BfModel>Stochastic</LOB0001_Method_PaidBF_BfModel>" +
            "<LOB0001_GI2_Rate>5</LOB0001_GI2_Rate>" +
            "<LOB0002_SheetName>Home</LOB0002_SheetName>" +
            "</XML>";

        public XMLLoaderTests()
        {
            TestEnvironment.Init();
        }

        [Fact]
        public void Tags_are_split_into_project_level_and_segments()
        {
            // Rules are off here so the raw split can be seen, and status is included.
            var result = new XMLLoader().ParseInput(Input, "Import", "FromFile", ApplyImportRules: false, includeStatus: true);

            var project = result["ProjectLevel"];
            Assert.Equal("Motor", project["ProjectName"]);
            // ExposurePeriods is stored as nExpoPeriods, and AsOfDate is not kept at project
            // level.
            Assert.Equal("12", project["nExpoPeriods"]);
            Assert.False(project.ContainsKey("AsOfDate"));
            // StatusFlag and StatusMessage become Flag and Message under "Status".
            Assert.Equal("1", result["Status"]["Flag"]);
            Assert.Equal("done", result["Status"]["Message"]);

            var auto = result["lob0001"];
            Assert.Equal("Auto", auto["LOB0001_SheetName"]);
            // The sheet name is also copied under "segmentname".
            Assert.Equal("Auto", auto["segmentname"]);
            Assert.False(auto.ContainsKey("LOB0001_GI2_Rate"));
            Assert.Equal("Home", result["lob0002"]["segmentname"]);
            Assert.False(auto.ContainsKey("LOB0001_Method_IncdBF_BfModel"));
        }

        [Fact]
        public void Import_rules_normalise_flags_and_copy_the_BF_model()
        {
            // With the defaults, Status is left out and the import rules apply.
            var result = new XMLLoader().ParseInput(Input, "", "FromFile");

            Assert.Equal("Motor", result["ProjectLevel"]["ProjectName"]);
            Assert.False(result.ContainsKey("Status"));
            var auto = result["lob0001"];
            // A "1" flag becomes "Yes", and a flag missing from the input is filled as "No".
            Assert.Equal("Yes", auto["LOB0001_Method_PaidCL_EnableLimitIncHistorical"]);
            Assert.Equal("No", auto["LOB0001_Method_IncdCL_EnableLimitIncFuture"]);
            // The Paid BF model is copied to Incd. A segment with no model gets "Deterministic".
            Assert.Equal("Stochastic", auto["LOB0001_Method_IncdBF_BfModel"]);
            Assert.Equal("Deterministic", result["lob0002"]["LOB0002_Method_IncdBF_BfModel"]);
        }

        [Fact]
        public void Import_rules_use_each_segments_own_prefix()
        {
            // LOB0002 comes first in the input, yet each segment's rules write only keys with its
            // own prefix.
            var result = new XMLLoader().ParseInput("<XML>" +
                "<LOB0002_Method_PaidCL_EnableLimitIncHistorical>1</LOB0002_Method_PaidCL_EnableLimitIncHistorical>" +
                "<LOB0001_SheetName>Auto</LOB0001_SheetName></XML>", "", "FromFile");

            var home = result["lob0002"];
            Assert.Equal("Yes", home["LOB0002_Method_PaidCL_EnableLimitIncHistorical"]);
            Assert.False(home.ContainsKey("LOB0001_Method_PaidCL_EnableLimitIncHistorical"));
            Assert.Equal("No", result["lob0001"]["LOB0001_Method_PaidCL_EnableLimitIncHistorical"]);
        }

        [Fact]
        public void The_file_name_names_a_project_without_a_name()
        {
            // With no ProjectName tag, the third argument is used as the name. The prefix "LOB1"
            // gives the key "lob1".
            var result = new XMLLoader().ParseInput("<XML><LOB1_SheetName>A</LOB1_SheetName></XML>", "", "FromFile", false);

            Assert.Equal("FromFile", result["ProjectLevel"]["ProjectName"]);
            Assert.Equal("A", result["lob1"]["segmentname"]);
        }

        [Fact]
        public void Unreadable_xml_is_reported_and_gives_null()
        {
            // Mismatched tags and empty input both return null.
            Assert.Null(new XMLLoader().ParseInput("<XML><a></XML>"));
            Assert.Null(new XMLLoader().ParseInput(""));

            // Two calls fail, yet the test expects exactly one notification in Raised.
            var note = Assert.IsType<Interaction.Notification>(Assert.Single(TestEnvironment.Interaction.Raised));
            Assert.Contains("Failed to parse XML inputs", (string)note.Content);
        }
    }
}
