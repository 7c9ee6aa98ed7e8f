/*
 * Holds the page size names Letter and A4 as static strings.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public static class PageSize
    {
        public static string Letter = "Letter";
        public static string A4 = "A4";
    }
}
