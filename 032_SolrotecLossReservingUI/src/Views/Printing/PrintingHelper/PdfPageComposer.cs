using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.WPFonts;
using PageLabel = Solrotec.LossReserving.UI.ViewModel.Model.Printing.PageLabel;
using PageScaling = Solrotec.LossReserving.UI.ViewModel.Model.Printing.PageScaling;

namespace Solrotec.LossReserving.UI.Views.Printing.PrintingHelper
{
    /// <summary>
    /// Lays the printed objects of a print job out on PDF pages: each page has a header and a
    /// footer (left, center and right labels, in their own fonts and colours) inside the margins, and up to ObjectsPerPage objects stacked between them,
    /// each a title (left, center and right labels in their own fonts and colours) over its image.
    /// The image is scaled by Scaling: NumberOfObjectsPerPage scales it down to fit its share of
    /// the page (never up), ManuallyScalePercent prints that percent of it, and the fit modes fill
    /// the room (up or down; the image is already capped to the page, so none overflows). A label
    /// without a font prints in Arial 9, without a colour in black; "\n" breaks its lines. Page
    /// size (a PdfSharp PageSize name), orientation, margins (inches), scaling and labels apply to
    /// the pages closed after they are set.
    /// </summary>
    public sealed class PdfPageComposer
    {
        private const double PointsPerInch = 72.0;
        private const double LabelHeight = 14.0;

        private readonly List<Tuple<XImage, PageLabel[]>> _pending = new List<Tuple<XImage, PageLabel[]>>();

        static PdfPageComposer()
        {
            // PDFsharp's Core build resolves no font by itself: it is told to use the Windows fonts
            // under Windows, and the Segoe WP fonts it ships wherever a face is not found otherwise.
            if (GlobalFontSettings.FontResolver == null && GlobalFontSettings.FallbackFontResolver == null)
            {
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;
                GlobalFontSettings.FallbackFontResolver = new SegoeWpFontResolver();
            }
        }

        public PdfPageComposer()
        {
            Document = new PdfDocument();
            PageSize = "Letter";
            LeftMargin = TopMargin = RightMargin = BottomMargin = 0.5;
            ObjectsPerPage = 1;
            Scaling = PageScaling.NumberOfObjectsPerPage;
            ManuallyScalePercent = 100;
            NextPageNumber = 1;
        }

        public PdfDocument Document { get; }

        /// <summary>A PdfSharp PageSize name (PdfPageSizesHelper lists them); an unknown name prints Letter.</summary>
        public string PageSize { get; set; }

        public bool Landscape { get; set; }

        public double LeftMargin { get; set; }
        public double TopMargin { get; set; }
        public double RightMargin { get; set; }
        public double BottomMargin { get; set; }

        public int ObjectsPerPage { get; set; }

        public PageScaling Scaling { get; set; }

        public int ManuallyScalePercent { get; set; }

        /// <summary>The number the next closed page gets; each closed page adds one.</summary>
        public int NextPageNumber { get; set; }

        public int PendingObjectCount => _pending.Count;

        /// <summary>The room inside the margins of the next page, in inches.</summary>
        public double ContentWidthInInches => PageSizeInPoints().Width / PointsPerInch - LeftMargin - RightMargin;

        public double ContentHeightInInches => PageSizeInPoints().Height / PointsPerInch - TopMargin - BottomMargin;

        public int PageCount => Document.PageCount;

        /// <summary>
        /// Queues an object for the current page; true when the page is full and should be closed.
        /// </summary>
        public bool AddObject(Stream image, string title)
        {
            return AddObject(image, new PageLabel(string.Empty, title), null, null);
        }

        /// <summary>
        /// Queues an object under its title labels (their texts already filled in); true when the
        /// page is full and should be closed.
        /// </summary>
        public bool AddObject(Stream image, PageLabel leftTitle, PageLabel centerTitle, PageLabel rightTitle)
        {
            _pending.Add(Tuple.Create(XImage.FromStream(image), new[] { leftTitle, centerTitle, rightTitle }));
            return _pending.Count >= Math.Max(1, ObjectsPerPage);
        }

        /// <summary>
        /// Writes the queued objects on a new page under the given header and footer labels (left,
        /// center, right; their texts already filled in, each in its font and colour; null or
        /// missing labels print nothing). Nothing queued: no page.
        /// </summary>
        public void ClosePage(IList<PageLabel> header, IList<PageLabel> footer)
        {
            if (_pending.Count == 0)
                return;

            var page = Document.AddPage();
            page.Size = ToPageSize(PageSize);
            page.Orientation = Landscape ? PageOrientation.Landscape : PageOrientation.Portrait;

            using (var gfx = XGraphics.FromPdfPage(page))
            {
                double left = LeftMargin * PointsPerInch;
                double top = TopMargin * PointsPerInch;
                double width = page.Width.Point - left - RightMargin * PointsPerInch;
                double bottom = page.Height.Point - BottomMargin * PointsPerInch;

                var headerLabels = header ?? new PageLabel[0];
                var footerLabels = footer ?? new PageLabel[0];
                double headerHeight = Math.Max(LabelHeight, LabelsHeight(headerLabels));
                double footerHeight = Math.Max(LabelHeight, LabelsHeight(footerLabels));
                DrawLabels(gfx, headerLabels, left, top, width);
                DrawLabels(gfx, footerLabels, left, bottom - footerHeight, width);

                double areaTop = top + headerHeight;
                double slotHeight = (bottom - footerHeight - areaTop) / _pending.Count;
                for (int i = 0; i < _pending.Count; i++)
                {
                    double slotTop = areaTop + i * slotHeight;
                    var image = _pending[i].Item1;
                    double titleHeight = LabelsHeight(_pending[i].Item2);
                    DrawLabels(gfx, _pending[i].Item2, left, slotTop, width);
                    double imageHeight = Math.Max(1.0, slotHeight - titleHeight);
                    double fit = Math.Min(width / image.PointWidth, imageHeight / image.PointHeight);
                    double scale = Scaling == PageScaling.NumberOfObjectsPerPage ? Math.Min(1.0, fit)
                        : Scaling == PageScaling.ManuallyScalePercent ? Math.Min(1.0, fit) * ManuallyScalePercent / 100.0
                        : fit;
                    gfx.DrawImage(image, left, slotTop + titleHeight, image.PointWidth * scale, image.PointHeight * scale);
                }
            }

            foreach (var item in _pending)
                item.Item1.Dispose();
            _pending.Clear();
            NextPageNumber++;
        }

        public void Save(string path)
        {
            Document.Save(path);
        }

        private static XFont ToXFont(PageLabel label)
        {
            var font = label.Font;
            return font == null ? new XFont("Arial", 9) : new XFont(font.Name, font.SizeInPoints, (XFontStyleEx)(int)font.Style);
        }

        private static string[] Lines(PageLabel label)
        {
            return string.IsNullOrEmpty(label?.Label) ? new string[0] : label.Label.Replace("\r\n", "\n").Split('\n');
        }

        /// <summary>The height of the tallest of the labels.</summary>
        private static double LabelsHeight(IList<PageLabel> labels)
        {
            double height = 0;
            foreach (var label in labels)
            {
                int lines = Lines(label).Length;
                if (lines > 0)
                    height = Math.Max(height, lines * ToXFont(label).GetHeight());
            }
            return height;
        }

        private static void DrawLabels(XGraphics gfx, IList<PageLabel> labels, double left, double top, double width)
        {
            var formats = new[] { XStringFormats.TopLeft, XStringFormats.TopCenter, XStringFormats.TopRight };
            for (int i = 0; i < Math.Min(3, labels.Count); i++)
            {
                var lines = Lines(labels[i]);
                if (lines.Length == 0)
                    continue;
                var font = ToXFont(labels[i]);
                var color = labels[i].Color;
                var brush = color.IsEmpty ? XBrushes.Black : new XSolidBrush(XColor.FromArgb(color.A, color.R, color.G, color.B));
                double lineHeight = font.GetHeight();
                for (int line = 0; line < lines.Length; line++)
                    gfx.DrawString(lines[line], font, brush, new XRect(left, top + line * lineHeight, width, lineHeight), formats[i]);
            }
        }

        private XSize PageSizeInPoints()
        {
            var size = PageSizeConverter.ToSize(ToPageSize(PageSize));
            return Landscape
                ? new XSize(Math.Max(size.Width, size.Height), Math.Min(size.Width, size.Height))
                : new XSize(Math.Min(size.Width, size.Height), Math.Max(size.Width, size.Height));
        }

        private static PageSize ToPageSize(string name)
        {
            PageSize size;
            return Enum.TryParse(name, true, out size) ? size : PdfSharp.PageSize.Letter;
        }
    }

    /// <summary>
    /// Serves PDFsharp's own Segoe WP faces (regular and bold) for any family.
    /// </summary>
    internal sealed class SegoeWpFontResolver : IFontResolver
    {
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo(isBold ? "SegoeWPBold" : "SegoeWP");
        }

        public byte[] GetFont(string faceName)
        {
            return faceName == "SegoeWPBold" ? FontDataHelper.SegoeWPBold : FontDataHelper.SegoeWP;
        }
    }
}
