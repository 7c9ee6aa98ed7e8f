/*
 * Maps an ImageQuality value to a print resolution in dots per inch: High 300, Medium 200, Low 96,
 * and 150 for any other value.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public static class ImageQualityHelper
    {
        public static int GetImageDpi(ImageQuality imageQuality)
        {
            switch (imageQuality)
            {
                case ImageQuality.High:
                    return 300;
                case ImageQuality.Medium:
                    return 200;
                case ImageQuality.Low:
                    return 96;

                default:
                    return 150;
            }
        }
    }
}
