/*
 * Exercises AriusProject, the package-based project file. Each test creates files in a fresh
 * folder, saves parts built in memory with Part, then reopens the file and reads the parts back
 * through LoadStreams. Together the tests cover file-type detection, SaveAs, read-only imports,
 * refusal of a newer format version, importing plain XML, and the read-only open. The class shares
 * TestEnvironment with other test classes through its collection.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using Xunit;

namespace Belnevan.Client.Common.Tests
{
    /// <summary>
    /// xUnit runs classes in the same collection one after another, so TestEnvironment's shared
    /// state is never used by two of them at once.
    /// </summary>
    [Collection(EnvironmentCollection.Name)]
    public class AriusProjectTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string _dir = TestEnvironment.NewDir();

        public AriusProjectTests()
        {
            TestEnvironment.Init();
        }

        /// <summary>
        /// Wraps UTF-8 text in a memory stream. The name carries an extension, but it reads back
        /// without one: "Novus.xml" comes back as "Novus".
        /// </summary>
        private static IStreamProvider<Stream> Part(string name, string mime, string text) =>
            new StreamProviderImpl<Stream>(name, mime, new MemoryStream(Encoding.UTF8.GetBytes(text)));

        /// <summary>
        /// ToArray copies the whole buffer whatever the stream's position, so the text is read in
        /// full.
        /// </summary>
        private static string Text(IStreamProvider<MemoryStream> provider) => Encoding.UTF8.GetString(provider.GetStream().ToArray());

        [Fact]
        public void Saved_package_opens_with_its_streams()
        {
            var path = Path.Combine(_dir, "reserves.apj");
            using (var project = AriusProject.OpenOrCreate(path, false))
            {
                Assert.False(project.IsReadOnly);
                project.Save(new[]
                {
                    Part("Novus.xml", AriusProject.AriusMimeType, "<Project/>"),
                    Part("Engine.bin", "application/octet-stream", "engine state"),
                });
            }

            using (var project = AriusProject.Open(path, false))
            {
                var streams = project.LoadStreams();
                // The package's own parts (relationships, properties) come along under their own types.
                Assert.Contains(streams, s => s.GetMimeType() == "application/octet-stream" && s.GetName() == "Engine");
                Assert.Equal("Novus", streams.GetProjectStream().GetName());
                Assert.Equal("<Project/>", Text(streams.GetProjectStream()));
                // Assert.Single requires that exactly one engine stream comes back.
                Assert.Equal("engine state", Text(Assert.Single(streams.GetXEngineStreams())));
                Assert.False(project.CheckIfShouldUpdateSalvageAndSubrogationSign());
            }
        }

        [Fact]
        public void File_type_tells_a_package_from_an_xml_project_and_other_files()
        {
            var apj = Path.Combine(_dir, "typed.apj");
            using (var project = AriusProject.OpenOrCreate(apj, false))
                project.Save(new[] { Part("Novus.xml", AriusProject.AriusMimeType, "<Project/>") });
            var xml = Path.Combine(_dir, "typed.xml");
            File.WriteAllText(xml, "<?xml version=\"1.0\"?>\n<Project/>\n");
            var other = Path.Combine(_dir, "typed.bin");
            File.WriteAllBytes(other, new byte[] { 1, 2, 3, 10 });

            // The saved package, a file starting with an XML declaration, and a few bytes that are
            // neither must each map to a different FileTypes value.
            Assert.Equal(Utilities.FileTypes.NovusZipProject, Utilities.getFileType(apj));
            Assert.Equal(Utilities.FileTypes.NovusProject, Utilities.getFileType(xml));
            Assert.Equal(Utilities.FileTypes.ReservePro, Utilities.getFileType(other));
        }

        [Fact]
        public void SaveAs_writes_the_new_file_and_keeps_the_old_one()
        {
            var path = Path.Combine(_dir, "a.apj");
            var copy = Path.Combine(_dir, "b.apj");
            var project = (AriusProject)AriusProject.OpenOrCreate(path, false);
            project.Save(new[] { Part("Novus.xml", AriusProject.AriusMimeType, "first") });

            // After SaveAs, FilePath points to the copy, so the next Save writes "third" into
            // b.apj while a.apj keeps "first".
            project.SaveAs(copy, new[] { Part("Novus.xml", AriusProject.AriusMimeType, "second") });
            Assert.Equal(Path.GetFullPath(copy), project.FilePath);
            project.Save(new[] { Part("Novus.xml", AriusProject.AriusMimeType, "third") });
            project.Dispose();

            using (var old = AriusProject.Open(path, false))
                Assert.Equal("first", Text(old.LoadStreams().GetProjectStream()));
            using (var saved = AriusProject.Open(copy, false))
                Assert.Equal("third", Text(saved.LoadStreams().GetProjectStream()));
        }

        [Fact]
        public void An_imported_project_is_read_only_until_saved_as_the_same_file()
        {
            var path = Path.Combine(_dir, "imported.apj");
            using (var project = AriusProject.OpenOrCreate(path, false))
                project.Save(new[] { Part("Novus.xml", AriusProject.AriusMimeType, "first") });

            // Import opens the file read-only. SaveAs to the same path lifts that, and the later
            // Save then succeeds.
            using (var project = (AriusProject)AriusProject.Import(path, false))
            {
                Assert.True(project.IsReadOnly);
                project.SaveAs(path, new[] { Part("Novus.xml", AriusProject.AriusMimeType, "second") });
                Assert.False(project.IsReadOnly);
                project.Save(new[] { Part("Novus.xml", AriusProject.AriusMimeType, "third") });
            }

            using (var saved = AriusProject.Open(path, false))
                Assert.Equal("third", Text(saved.LoadStreams().GetProjectStream()));
        }

        [Fact]
        public void A_package_from_a_newer_version_is_refused()
        {
            var path = Path.Combine(_dir, "newer.apj");
            // Writes a package whose only content is a Version property one above
            // ProjectFormatVersion.
            using (var package = Package.Open(path, FileMode.Create))
                package.PackageProperties.Version = (AriusProject.ProjectFormatVersion + 1).ToString();

            using (var project = AriusProject.Open(path, true))
            {
                // Opening the file succeeds. The refusal comes at LoadStreams, and the exception
                // reports the version it found.
                var ex = Assert.Throws<ProjectFormatException>(() => project.LoadStreams());
                Assert.Equal(AriusProject.ProjectFormatVersion + 1, ex.ActualVersion);
            }
        }

        [Fact]
        public void A_plain_xml_file_loads_as_one_project_stream()
        {
            var path = Path.Combine(_dir, "old.xml");
            File.WriteAllText(path, "<XML><ProjectName>Old</ProjectName></XML>");

            using (var project = AriusProject.Import(path, false))
            {
                // A plain XML file yields exactly one stream, named "Novus", whose text is
                // unchanged.
                var stream = Assert.Single(project.LoadStreams());
                Assert.Equal("Novus", stream.GetName());
                Assert.Equal("<XML><ProjectName>Old</ProjectName></XML>", Text(stream));
            }
        }

        [Fact]
        public void A_project_opened_read_only_is_not_saved()
        {
            var path = Path.Combine(_dir, "ro.apj");
            // The file has an .apj name but XML content. Because it is opened read-only, Save
            // throws and the file keeps its text.
            File.WriteAllText(path, "<XML/>");

            using (var project = AriusProject.Open(path, true))
            {
                Assert.True(project.IsReadOnly);
                Assert.Throws<InvalidOperationException>(() => project.Save(new[] { Part("Novus.xml", "text/xml", "x") }));
            }
            Assert.Equal("<XML/>", File.ReadAllText(path));
        }
    }
}
