/*
 * Gives callers a new CollectionViewFileAccessHelper on each call, typed only as its
 * ICollectionViewFileAccess interface.
 */
using Solrotec.LossReserving.UI.ViewModel.Interfaces;


namespace Solrotec.LossReserving.UI.ViewModel.Helper
{
    public static class CollectionViewFileAccessHelperFactory
    {
        public static ICollectionViewFileAccess Instance()
        {
            return new CollectionViewFileAccessHelper();
        }
    }
}
