/*
 * Maps three message values to readable labels with spaces; any other value falls back to its enum
 * name via ToString.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    public static class messageExtensions
    {
        public static string Description(this message en)
        {
            switch (en)
            {
                case message.Incurred_Loss: return "Incurred Loss";
                case message.Paid_Loss: return "Paid Loss";
                case message.Ultimate_Premium: return "Ultimate Premium";

                default: return en.ToString();
            }
        }
    }
}
