using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using PdfSharp.Pdf;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.LossReserving.UI.Views.Printing.PrintingHelper;
using Xunit;

namespace Solrotec.LossReserving.UI.Views.Tests
{
    /// <summary>
    /// What the print-to-PDF job takes from the print list into the pages: the table title's
    /// labels with their fields filled in (PrintToPdfFileService.FillLabels), each label's font and
    /// colour, and the scaling mode (PdfPageComposer), read back from the page contents.
    /// </summary>
    public class PrintPageLabelsAndScalingTests
    {
        private static string[] PageContents(PdfPageComposer composer)
        {
            return PrintToPdfTests.SaveAndRead(composer).Pages.Cast<PdfPage>().Select(PrintToPdfTests.Content).ToArray();
        }

        [Fact]
        public void TableTitleDirective_PrintsItsFilledLabelsInTheirFontsAndColours()
        {
            var directive = new PrintingTableTitleItem(new PageLabel(),
                new PageLabel("Center", "&[Table Name]\r\nas of &[Valuation Date]") { Font = new Font("Arial", 20f, FontStyle.Bold), Color = Color.Red },
                new PageLabel());
            var fields = PrintToPdfTests.Fields();
            fields[VariableFieldsHelper.TableName] = "Paid Triangle";
            fields[VariableFieldsHelper.ValuationDate] = "12/31/2020";

            var title = PrintToPdfFileService.FillLabels(fields,
                new[] { directive.LeftTableTitle, directive.CenterTableTitle, directive.RightTableTitle });
            var composer = new PdfPageComposer();
            composer.AddObject(PrintToPdfTests.Png(), title[0], title[1], title[2]);
            composer.ClosePage(new[] { new PageLabel("Left", "Head") { Font = new Font("Arial", 14f), Color = Color.Blue } }, null);

            var content = PageContents(composer)[0];
            // The header text in its label's 14 pt blue, the title's two lines in 20 pt red.
            Assert.Matches(@"0 0 1 rg\s+(/GS0 gs\s+)?/F\d 14 Tf\s+\S+ \S+ Td\s+\(Head\) Tj", content);
            Assert.Matches(@"1 0 0 rg\s+/F\d 20 Tf\s+\S+ \S+ Td\s+\(Paid Triangle\) Tj\s+\S+ \S+ Td\s+\(as of 12/31/2020\) Tj", content);
            // The directive itself keeps its fields for the next table.
            Assert.Equal("&[Table Name]\r\nas of &[Valuation Date]", directive.CenterTableTitleLabel);
        }

        [Fact]
        public void Scaling_ManualPercentScalesTheObjectAndFitFillsThePage()
        {
            var composer = new PdfPageComposer();
            composer.AddObject(PrintToPdfTests.Png(), "one per page");
            composer.ClosePage(null, null);
            composer.Scaling = PageScaling.ManuallyScalePercent;
            composer.ManuallyScalePercent = 50;
            composer.AddObject(PrintToPdfTests.Png(), "half");
            composer.ClosePage(null, null);
            composer.Scaling = PageScaling.FitColumnsToPage;
            composer.AddObject(PrintToPdfTests.Png(), "fit");
            composer.ClosePage(null, null);

            // The image's drawn width and height (points): the "w 0 0 h x y cm" before it.
            var sizes = PageContents(composer)
                .Select(c => Regex.Match(c, @"q (\S+) 0 0 (\S+) \S+ \S+ cm /I\d Do").Groups)
                .Select(g => g[1].Value + "x" + g[2].Value)
                .ToArray();
            // 4x2 points at one per page (never scaled up), 50% of that, then Letter's 7.5 inches
            // inside the half-inch margins (540 points) wide.
            Assert.Equal(new[] { "4x2", "2x1", "540x270" }, sizes);
        }
    }
}
