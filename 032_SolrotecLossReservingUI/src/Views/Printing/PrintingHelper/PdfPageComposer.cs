using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.WPFonts;

namespace Solrotec.LossReserving.UI.Views.Printing.PrintingHelper
{
    /// <summary>
    /// Lays the printed objects of a print job out on PDF pages: each page has a header and a
    /// footer line (left, center and right texts) inside the margins, and up to ObjectsPerPage
    /// objects stacked between them, each a title over its image, scaled down to fit its share of
    /// the page (never up). Page size (a PdfSharp PageSize name), orientation and margins (inches)
    /// apply to the pages closed after they are set.
    /// </summary>
    public sealed class PdfPageComposer
    {
        private const double PointsPerInch = 72.0;
        private const double LabelHeight = 14.0;
        private const double TitleHeight = 16.0;

        private readonly List<Tuple<XImage, string>> _pending = new List<Tuple<XImage, string>>();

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
            _pending.Add(Tuple.Create(XImage.FromStream(image), title ?? string.Empty));
            return _pending.Count >= Math.Max(1, ObjectsPerPage);
        }

        /// <summary>
        /// Writes the queued objects on a new page with the given header and footer texts (left,
        /// center, right; null or missing texts print nothing). Nothing queued: no page.
        /// </summary>
        public void ClosePage(IList<string> header, IList<string> footer)
        {
            if (_pending.Count == 0)
                return;

            var page = Document.AddPage();
            page.Size = ToPageSize(PageSize);
            page.Orientation = Landscape ? PageOrientation.Landscape : PageOrientation.Portrait;

            using (var gfx = XGraphics.FromPdfPage(page))
            {
                var font = new XFont("Arial", 9);
                double left = LeftMargin * PointsPerInch;
                double top = TopMargin * PointsPerInch;
                double width = page.Width.Point - left - RightMargin * PointsPerInch;
                double bottom = page.Height.Point - BottomMargin * PointsPerInch;

                DrawLabels(gfx, font, header, left, top, width);
                DrawLabels(gfx, font, footer, left, bottom - LabelHeight, width);

                double areaTop = top + LabelHeight;
                double slotHeight = (bottom - LabelHeight - areaTop) / _pending.Count;
                var titleFont = new XFont("Arial", 10, XFontStyleEx.Bold);
                for (int i = 0; i < _pending.Count; i++)
                {
                    double slotTop = areaTop + i * slotHeight;
                    var image = _pending[i].Item1;
                    if (_pending[i].Item2.Length > 0)
                    {
                        gfx.DrawString(_pending[i].Item2, titleFont, XBrushes.Black,
                            new XRect(left, slotTop, width, TitleHeight), XStringFormats.TopLeft);
                    }
                    double imageHeight = Math.Max(1.0, slotHeight - TitleHeight);
                    double scale = Math.Min(1.0, Math.Min(width / image.PointWidth, imageHeight / image.PointHeight));
                    gfx.DrawImage(image, left, slotTop + TitleHeight, image.PointWidth * scale, image.PointHeight * scale);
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

        private static void DrawLabels(XGraphics gfx, XFont font, IList<string> labels, double left, double top, double width)
        {
            if (labels == null)
                return;
            var formats = new[] { XStringFormats.TopLeft, XStringFormats.TopCenter, XStringFormats.TopRight };
            for (int i = 0; i < Math.Min(3, labels.Count); i++)
            {
                if (!string.IsNullOrEmpty(labels[i]))
                    gfx.DrawString(labels[i], font, XBrushes.Black, new XRect(left, top, width, LabelHeight), formats[i]);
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
