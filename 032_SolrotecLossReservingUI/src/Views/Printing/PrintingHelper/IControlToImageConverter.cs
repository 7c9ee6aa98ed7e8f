using System;
using System.IO;
using System.Windows;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;

namespace Solrotec.LossReserving.UI.Views.Printing.PrintingHelper
{
    /// <summary>
    /// This contract provides the ability to take a FrameworkControl and convert it to an image.
    /// </summary>
    public interface IControlToImageConverter
    {
        /// <summary>
        /// Takes a FrameworkControl and converts it to an image. 
        /// </summary>
        /// <param name="maxInchSize">Sets the max size of the image in inches.</param>
        MemoryStream Convert(FrameworkElement control, ImageQuality imageQuality, int imageDpi, Size maxInchSize);
    }
}
