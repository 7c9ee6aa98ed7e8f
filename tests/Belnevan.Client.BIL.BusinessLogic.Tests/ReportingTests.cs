/*
 * Builds two templates as small XML files, each holding one text run and some named placeholder
 * pictures. It then registers two snapshot files with the Reporting singleton: one for the project
 * and one for the segment named East. CreateReport merges everything into a single file, which is
 * loaded back as XML to check the text substitutions, the order of the text, the picture sources,
 * the save format and the clean-up of the snapshots. The snapshots live in a folder under the
 * user's Personal folder, which the test shares with the program.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Belnevan.Client.BIL.BusinessLogic.DataObjects;
using Belnevan.Client.BIL.ReportProcessor;
using Xunit;

namespace Belnevan.Client.BIL.BusinessLogic.Tests
{
    /// <summary>036's Word report, written through the Word stand-in (stubs/OfficeInterop).</summary>
    public class ReportingTests
    {
        [Fact]
        public void ReportFillsTemplatesWithSnapshotsAndProjectValuesAndDropsThePlaceholdersLeft()
        {
            // Snapshots go where the program exports them; the report empties that folder.
            string images = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\ExportTestImages\\";
            // Records whether the images folder already existed, so that finally deletes it only
            // if this test created it and leaves an existing folder in place.
            bool created = !Directory.Exists(images);
            string work = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(images);
            Directory.CreateDirectory(work);
            try
            {
                // The files hold only a few bytes of text. The checks look only at their paths and
                // at whether they are deleted afterwards.
                string paid = images + "PaidTri.png", incd = images + "IncdTri.png";
                File.WriteAllText(paid, "png");
                File.WriteAllText(incd, "png");
                // The project template has three placeholders. PaidTri.png gets an item,
                // _Insert_Segments.png marks where segments go, and LinkRatios.png is never given
                // an item.
                string projectTemplate = Template(work, "project.docx", "Report [ProjectName] as of [AsOfDate]\r", "PaidTri.png", "_Insert_Segments.png", "LinkRatios.png");
                string segmentTemplate = Template(work, "segment.docx", "Segment [SegmentName]: [ProjectName]\r", "IncdTri.png");

                var project = new Project();
                // These symbols fill [ProjectName] and [AsOfDate]. The stored "12_2012" is
                // expected to appear in the report as "12-2012".
                project.ProjectGlobals.SymbolData.Add("ProjectName", new SymbolEntry("", "ProjectName", "Acme"));
                project.ProjectGlobals.SymbolData.Add("AsOfDate", new SymbolEntry("", "AsOfDate", "12_2012"));
                var east = new LOB(project) { Name = "East" };
                project.LOBs.Add(east.UID, east);

                var reporting = Reporting.Instance;
                // With no segment argument the snapshot belongs to the project. The one given
                // "East" belongs to the LOB whose Name is East.
                Assert.True(reporting.AddItem(paid, "PaidTri"));
                Assert.True(reporting.AddItem(incd, "IncdTri", "East"));
                string report = Path.Combine(work, "report.docx");
                Assert.True(reporting.CreateReport(project, segmentTemplate, projectTemplate, report));

                var document = XElement.Load(report);
                // Joining every run gives the whole report text, so both content and order can be
                // checked.
                string text = string.Concat(document.Elements("run").Select(r => r.Value));
                Assert.Contains("Segment East: Acme\r", text);
                Assert.Contains("Report Acme as of 12-2012\r", text);
                // The segment goes in at the segments placeholder, after the project's own text.
                Assert.StartsWith("Report Acme as of 12-2012\rSegment East: Acme\r", text);
                var pictures = document.Elements("picture").Select(p => (string)p.Attribute("src")).ToList();
                Assert.Contains(paid, pictures);
                Assert.Contains(incd, pictures);
                // No placeholder is left: the unfilled LinkRatios.png and the segments marker are gone.
                Assert.Equal(2, pictures.Count);
                // The root's format attribute records the format the report was saved in.
                Assert.Equal("wdFormatDocumentDefault", (string)document.Attribute("format"));
                // The report is expected to delete the snapshot files it placed.
                Assert.False(File.Exists(paid) || File.Exists(incd));
            }
            finally
            {
                Directory.Delete(work, true);
                if (created)
                    Directory.Delete(images, true);
            }
        }

        /// <summary>A template in the stand-in's file form: a line of text and placeholder pictures.</summary>
        private static string Template(string folder, string name, string text, params string[] placeholders)
        {
            // Each picture's alt names its placeholder, and src starts empty until a snapshot
            // fills it.
            var document = new XElement("document", new XElement("run", text),
                placeholders.Select(alt => new XElement("picture", new XAttribute("alt", alt), new XAttribute("src", ""))));
            string path = Path.Combine(folder, name);
            // Entitize writes the "\r" in the run text as a character reference. A raw "\r" would
            // be normalised to "\n" when the file is parsed, and then the "\r" checks would fail.
            using (var writer = System.Xml.XmlWriter.Create(path, new System.Xml.XmlWriterSettings { NewLineHandling = System.Xml.NewLineHandling.Entitize }))
                document.Save(writer);
            return path;
        }
    }
}
