/*
 * View name constants. CollectionPreview's value differs from its name, adding BC at the end.
 */
namespace Solrotec.LossReserving.UI.Common
{
    public static class ViewNames
    {
        public const string TableListView = "TableListView";
        public const string CollectionPreview = "CollectionPreviewBC";
        public const string CollectionLibrary = "CollectionLibrary";
    }
}
