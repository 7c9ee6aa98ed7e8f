/*
 * Tests that ProjectManager reads an .apj package into one engine project per segment plus its
 * project XML, and writes both back. Each test gets its own subfolder of a per-run temp root, made
 * in the constructor and deleted in Dispose. WriteApj builds the starting package. The first test
 * adds an exhibit to every segment, edits the XML, saves and reopens the file to check both
 * changes. The theory checks CanUpdate and that a refused save leaves the file's bytes untouched.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;
using Belnevan.Client.Common;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.ReservePro.Services;
using Xunit;

namespace UDOCU.Tests
{
    public class ProjectManagerTests : IDisposable
    {
        /// <summary>
        /// Root is static, so the static constructor and every instance share one folder per run;
        /// _dir is per instance, and xUnit makes a new instance for each test, so tests never share
        /// files.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "udocu-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string _dir = Path.Combine(Root, Guid.NewGuid().ToString("N"));

        /// <summary>
        /// This runs once, before any instance exists, so the configuration folder already points
        /// under Root when the first package is saved.
        /// </summary>
        static ProjectManagerTests()
        {
            // AriusProject saves through a temp file in the configuration folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
            Environment.SetEnvironmentVariable("APPDATA", Root);
        }

        public ProjectManagerTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The read-only theory case marks the package ReadOnly, and a recursive delete can
            // refuse read-only files, so attributes are reset first.
            foreach (var file in Directory.GetFiles(_dir))
                File.SetAttributes(file, FileAttributes.Normal);
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// The JSON value starts as an empty object; the first test replaces it and checks the new
        /// value survives a save.
        /// </summary>
        private const string Xml = "<Project><JsonProperty name=\"ExtendedShapes\">{}</JsonProperty></Project>";

        /// <summary>An .apj as the main program saves it: the project XML and one engine project per segment.</summary>
        private string WriteApj(string name, params string[] segments)
        {
            var path = Path.Combine(_dir, name);
            using (var apj = AriusProject.OpenOrCreate(path, false))
            {
                // Each engine project is disposed once its bytes are copied into a MemoryStream,
                // so the stream outlives it; ToList runs all of this before Save and gives the
                // List that Insert needs.
                var parts = segments.Select(tag =>
                {
                    var project = XEngine.Create(3, 12, 2010, 12, 3, 12, 12, 12, false);
                    try { return new StreamProviderImpl<Stream>(tag + ".bin", "application/octet-stream", new MemoryStream(project.GetBinary())); }
                    finally { project.Dispose(); }
                }).ToList();
                // The XML part goes first, so for "Seg1", "Seg2" the parts are Novus.xml,
                // Seg1.bin, Seg2.bin.
                parts.Insert(0, new StreamProviderImpl<Stream>("Novus.xml", AriusProject.AriusMimeType, new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Xml))));
                apj.Save(parts);
            }
            return path;
        }

        [Fact]
        public void A_copied_udo_and_the_xml_change_are_saved_into_every_segment()
        {
            var path = WriteApj("target.apj", "Seg1", "Seg2");
            var pm = new ProjectManager();
            var projList = pm.OpenProjectAndReturnProjectList(path);
            var xml = pm.OpenProjectAndReturnNovusXml(path);
            // Segment tags come back in the order they were written.
            Assert.Equal(new[] { "Seg1", "Seg2" }, projList.Select(p => p.Tag));

            foreach (var proj in projList)
                proj.AddNewExhibit(501, "Copied", "Cp", DisplayType.Number, 0, false, null, ExhibitType.Loss);
            xml.Root.Element("JsonProperty").Value = "{\"501\":39}";
            pm.SaveProjectList(projList, path, xml);
            // The first projects are disposed before the file is reopened.
            projList.ForEach(p => p.Dispose());

            var reopened = pm.OpenProjectAndReturnProjectList(path);
            try
            {
                Assert.Equal(new[] { "Seg1", "Seg2" }, reopened.Select(p => p.Tag));
                foreach (var proj in reopened)
                    Assert.Equal(new[] { "Copied" }, proj.GetCatalog()["Exhibits"]["User Defined"].Children.Select(c => c.Name));
            }
            finally
            {
                reopened.ForEach(p => p.Dispose());
            }
            // The XML is read from a fresh open, so this checks the saved file and not the edited
            // XDocument.
            Assert.Equal("{\"501\":39}", pm.OpenProjectAndReturnNovusXml(path).Root.Element("JsonProperty").Value);
        }

        [Theory]
        [InlineData("current", true)]
        [InlineData("read-only", false)]
        [InlineData("before the salvage and subrogation scalar", false)]
        public void Only_a_writable_file_that_needs_no_upgrade_is_updated(string kind, bool canUpdate)
        {
            var path = WriteApj("target.apj", "Seg1");
            if (kind == "read-only")
                File.SetAttributes(path, FileAttributes.ReadOnly);
            // The package's Version property is set one below
            // SalvationAndSubrogationSignScalarAdded, and the using block closes the package
            // before ProjectManager reads it.
            if (kind.StartsWith("before"))
                using (var package = Package.Open(path, FileMode.Open))
                    package.PackageProperties.Version = (AriusProject.SalvationAndSubrogationSignScalarAdded - 1).ToString();
            var pm = new ProjectManager();
            // Snapshot taken before any ProjectManager call, for the byte-for-byte check on
            // refusal.
            var before = File.ReadAllBytes(path);

            Assert.Equal(canUpdate, pm.CanUpdate(path));
            var projList = pm.OpenProjectAndReturnProjectList(path);
            try
            {
                // The lambda holds both the XML open and the save, so each branch runs the same
                // steps; refused cases must throw InvalidOperationException and write nothing.
                Action save = () => pm.SaveProjectList(projList, path, pm.OpenProjectAndReturnNovusXml(path));
                if (canUpdate)
                    save();
                else
                {
                    Assert.Throws<InvalidOperationException>(save);
                    Assert.Equal(before, File.ReadAllBytes(path));
                }
            }
            finally
            {
                projList.ForEach(p => p.Dispose());
            }
        }
    }
}
