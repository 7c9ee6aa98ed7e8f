/*
 * Checks PdfPageComposer's page output and VariableFieldsHelper's label filling. Page tests queue
 * PNG streams on a composer, close pages with label arrays, save to a temporary file and reopen it
 * with PDFsharp. They then check page counts, page sizes in points and the drawn images. Label
 * tests build a dictionary holding every field, override a few values and run ConvertLabel over
 * label text, including nested and cyclic references. The internal helpers Png, SaveAndRead,
 * Content and Fields are also used by the labels-and-scaling tests, so changing what they return
 * affects both classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.LossReserving.UI.Views.Printing.PrintingHelper;
using Xunit;

namespace Solrotec.LossReserving.UI.Views.Tests
{
    /// <summary>
    /// The print-to-PDF job's page output (PdfPageComposer, which PrintToPdfFileService fills),
    /// read back with PDFsharp, and the page labels it prints (VariableFieldsHelper).
    /// </summary>
    public class PrintToPdfTests
    {
        // A 4x2 grey PNG, as the job's image converter hands over.
        internal static MemoryStream Png() => new MemoryStream(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAYAAAB/qH1jAAAAEUlEQVR4nGNoaGj4j4wZ0AUATbUT+Utx2uUAAAAASUVORK5CYII="));

        /// <summary>
        /// Each call writes to a new GUID-named path, so parallel or repeated calls never share a
        /// file. The finally deletes the file whether Save or Open throws or succeeds, so no PDF is
        /// left in the temp folder.
        /// </summary>
        internal static PdfDocument SaveAndRead(PdfPageComposer composer)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            try
            {
                composer.Save(path);
                return PdfReader.Open(path, PdfDocumentOpenMode.Import);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>A page's content stream, as text.</summary>
        internal static string Content(PdfPage page) => System.Text.Encoding.ASCII.GetString(page.Contents.CreateSingleContent().Stream.UnfilteredValue);

        /// <summary>The images drawn on a page: the "Do" operators of its content.</summary>
        private static int ImageCount(PdfPage page)
        {
            // The leading whitespace and the word boundary match the operator as it stands after
            // its name, as in "/I0 Do", and not text that merely contains "Do".
            return System.Text.RegularExpressions.Regex.Matches(Content(page), @"\sDo\b").Count;
        }

        [Fact]
        public void PrintJob_LaysObjectsOutPerPageWithThePageSetupOfTheirPage()
        {
            // With two objects per page, AddObject reports a full page on the second object, so
            // the first call is false and the second true.
            var composer = new PdfPageComposer { PageSize = "A4", Landscape = true, ObjectsPerPage = 2 };
            var header = Labels("left", "Page 1", "right");

            Assert.False(composer.AddObject(Png(), "Table 1"));
            Assert.True(composer.AddObject(Png(), "Table 2"));
            composer.ClosePage(header, null);
            // The setup is changed before the third object is queued, and the second page comes
            // out in the new size, not the first page's.
            composer.PageSize = "Letter";
            composer.Landscape = false;
            Assert.False(composer.AddObject(Png(), "Table 3"));
            // Labels go in the second argument here and the first is null, so either set of labels
            // may be missing.
            composer.ClosePage(null, Labels(null, "Page 2"));

            var pdf = SaveAndRead(composer);
            Assert.Equal(2, pdf.PageCount);
            Assert.Equal(2, ImageCount(pdf.Pages[0]));
            Assert.Equal(1, ImageCount(pdf.Pages[1]));
            // A4 landscape, then Letter portrait (points).
            Assert.Equal(842, pdf.Pages[0].Width.Point, 0);
            Assert.Equal(595, pdf.Pages[0].Height.Point, 0);
            Assert.Equal(612, pdf.Pages[1].Width.Point, 0);
            Assert.Equal(792, pdf.Pages[1].Height.Point, 0);
            // Two written pages advance the counter to 3.
            Assert.Equal(3, composer.NextPageNumber);
        }

        [Fact]
        public void ClosePage_WithNothingQueued_WritesNoPageAndKeepsTheNumber()
        {
            // The unknown size only matters once a page is written. Here nothing is queued, so no
            // page exists and the counter stays at 5.
            var composer = new PdfPageComposer { NextPageNumber = 5, PageSize = "NoSuchSize" };
            composer.ClosePage(Labels("x"), null);
            Assert.Equal(0, composer.PageCount);
            Assert.Equal(5, composer.NextPageNumber);

            // A page size PDFsharp does not name prints Letter; a count below one still fills a page per object.
            composer.ObjectsPerPage = 0;
            // An object count of 0 behaves like 1: the first object already fills the page, so
            // AddObject returns true.
            Assert.True(composer.AddObject(Png(), null));
            composer.ClosePage(null, null);
            var pdf = SaveAndRead(composer);
            Assert.Equal(612, pdf.Pages[0].Width.Point, 0);
            // That one page moves the counter from 5 to 6.
            Assert.Equal(6, composer.NextPageNumber);
        }

        private static PageLabel[] Labels(params string[] texts) => texts.Select(t => new PageLabel(string.Empty, t)).ToArray();

        internal static Dictionary<string, string> Fields()
        {
            var names = new[]
            {
                VariableFieldsHelper.ValuationDate, VariableFieldsHelper.ProjectTitle, VariableFieldsHelper.CompanyBusinessUnit,
                VariableFieldsHelper.Author, VariableFieldsHelper.Description, VariableFieldsHelper.Notes,
                VariableFieldsHelper.SegmentAbbreviation, VariableFieldsHelper.SegmentDescription, VariableFieldsHelper.PrintDate,
                VariableFieldsHelper.PrintTime, VariableFieldsHelper.FileName, VariableFieldsHelper.FilePath, VariableFieldsHelper.FileDate,
                VariableFieldsHelper.FileTime, VariableFieldsHelper.TableName, VariableFieldsHelper.TableId, VariableFieldsHelper.Page,
                VariableFieldsHelper.PrintLevel1, VariableFieldsHelper.PrintLevel2, VariableFieldsHelper.PrintLevel3,
                VariableFieldsHelper.PrintLevel4, VariableFieldsHelper.PrintLevel5, VariableFieldsHelper.TableFootnote,
                VariableFieldsHelper.TableCellNotes
            };
            // Each field's value is its own name in angle brackets, so a field that is not
            // overridden shows up visibly in the output, as "<Project Title>" does below.
            return names.ToDictionary(n => n, n => "<" + n + ">");
        }

        [Fact]
        public void PageLabel_FieldsAndReferencesAreFilledIn()
        {
            var fields = Fields();
            fields[VariableFieldsHelper.Page] = "7";
            fields[VariableFieldsHelper.TableFootnote] = "see &[ReferTo Exhibit Ex.1]";
            fields["ReferTo Exhibit Ex.1"] = "Paid LDF";

            Assert.Equal("Page 7 of <Project Title>",
                VariableFieldsHelper.ConvertLabel(fields, "Page &[Page] of &[Project Title]"));
            // The footnote field is filled in before the references, so a reference inside it resolves.
            Assert.Equal("Note: see Paid LDF", VariableFieldsHelper.ConvertLabel(fields, "Note: &[Table Footnote]"));
            // An unknown reference stays as written; one without a closing bracket ends the scan.
            Assert.Equal("&[ReferTo Method Nope] Paid LDF",
                VariableFieldsHelper.ConvertLabel(fields, "&[ReferTo Method Nope] &[ReferTo Exhibit Ex.1]"));
            // The unclosed reference is returned unchanged rather than dropped or thrown on.
            Assert.Equal("&[ReferTo Data open", VariableFieldsHelper.ConvertLabel(fields, "&[ReferTo Data open"));
            Assert.Null(VariableFieldsHelper.ConvertLabel(fields, null));
        }

        [Fact]
        public void PageLabel_AReferenceLeadingBackToItselfIsLeftAsWritten()
        {
            var fields = Fields();
            // Ex.1 refers on to Ex.2, a chain that ends. M.1 and M.2 refer to each other, a cycle
            // with no end.
            fields["ReferTo Exhibit Ex.1"] = "Paid &[ReferTo Exhibit Ex.2]";
            fields["ReferTo Exhibit Ex.2"] = "LDF";
            fields["ReferTo Method M.1"] = "see &[ReferTo Method M.2]";
            fields["ReferTo Method M.2"] = "and &[ReferTo Method M.1]";

            // A reference inside a reference's value is filled in too.
            Assert.Equal("Paid LDF", VariableFieldsHelper.ConvertLabel(fields, "&[ReferTo Exhibit Ex.1]"));
            // The call runs on a task with a ten-second limit, so a label that loops fails this
            // test instead of hanging the whole run.
            var label = System.Threading.Tasks.Task.Run(() => VariableFieldsHelper.ConvertLabel(fields, "&[ReferTo Method M.1] / Paid LDF"));
            Assert.True(label.Wait(TimeSpan.FromSeconds(10)), "the label never finished");
            Assert.Equal("&[ReferTo Method M.1] / Paid LDF", label.Result);
        }
    }
}
