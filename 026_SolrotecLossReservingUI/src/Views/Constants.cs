/*
 * Holds fixed user-facing text: a licence-authentication notice and a support contact address.
 */
namespace Solrotec.LossReserving.UI.Views
{
    internal static class Constants
    {
        internal const string ARPLA = "Arius requires periodic license authentication.  The system will authenticate automatically if you have an Internet connection.  ";

        internal const string EMAIL = "support@vendor.example";
    }
}
