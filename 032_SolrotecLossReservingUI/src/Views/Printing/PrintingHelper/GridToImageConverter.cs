/*
 * Renders a WPF element, or the print root supplied by an IProvideGrid element, into a PNG held in
 * a memory stream. The pixel size grows with the requested DPI relative to 96. When it would
 * exceed the maximum page size, the size and DPI are shrunk together. The element's top ancestor
 * is hosted in a window source, and the dispatcher is drained before rendering so layout is
 * current.
 */
namespace Solrotec.LossReserving.UI.Views.Printing.PrintingHelper
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
    using Solrotec.LossReserving.UI.Common.Printing;

    public class GridToImageConverter : IControlToImageConverter
    {
        private const double LowImageQualityDpi = 96.0;

        public MemoryStream Convert(FrameworkElement control, ImageQuality imageQuality, int imageDpi, Size maxInchSize)
        {
            var provideGrid = control as IProvideGrid;
            var controlToPrint = provideGrid == null ? control : provideGrid.GetPrintRoot();
            var stream = new MemoryStream();
            double dpi = imageDpi;
            // Example: imageDpi 300 gives 300/96 = 3.125, so a 960×480 element becomes 3000×1500
            // pixels.
            var imageQualityCoefficient = dpi / LowImageQualityDpi;
            var width = controlToPrint.ActualWidth * imageQualityCoefficient;
            var height = controlToPrint.ActualHeight * imageQualityCoefficient;
            var maxPageWidth = maxInchSize.Width * dpi;
            var maxPageHeight = maxInchSize.Height * dpi;
            if (width > maxPageWidth || height > maxPageHeight)
            {
                // The larger ratio wins so that both sides fit. Continuing the example with an
                // 8×10 inch limit at 300 DPI (2400×3000): scale = max(1500/3000, 3000/2400) =
                // 1.25, giving 2400×1200 pixels at 240 DPI.
                var scale = Math.Max(height / maxPageHeight, width / maxPageWidth);
                height /= scale;
                width /= scale;
                dpi /= scale;
            }

            using (HwndSource source = new HwndSource(new HwndSourceParameters()))
            {
                Visual root = this.GetRootVisual(controlToPrint);
                source.RootVisual = root;

                // Invoking an empty action at SystemIdle returns only after queued higher-priority
                // work, including layout and render, has run.
                Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.SystemIdle, new Action(() => { }));

                var bitmap = new RenderTargetBitmap(ToNonZeroInt(width), ToNonZeroInt(height), dpi, dpi, PixelFormats.Pbgra32);
                bitmap.Render(controlToPrint);

                var encoder = new PngBitmapEncoder();
                encoder.Interlace = PngInterlaceOption.Off;
                var frame = BitmapFrame.Create(bitmap);
                encoder.Frames.Add(frame);
                encoder.Save(stream);
                // Rewound so that the caller, who owns the returned stream, reads from the start.
                stream.Position = 0;
            }
            return stream;
        }

        private Visual GetRootVisual(
            FrameworkElement fe)
        {
            // Walks up the parents for at most 200 steps and returns the highest FrameworkElement
            // reached.
            int trials = 200;
            while (trials-- > 0)
            {
                var parent = VisualTreeHelper.GetParent(fe) as FrameworkElement;
                if (parent == null)
                {
                    return fe;
                }
                fe = parent;
            }
            return fe;
        }

        private int ToNonZeroInt(double d)
        {
            // Truncates toward zero; a zero result becomes 1 because RenderTargetBitmap rejects
            // zero pixel dimensions.
            var result = (int)d;
            return result == 0 ? 1 : result;
        }
    }
}
