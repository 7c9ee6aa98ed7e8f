namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// ShowQueriesEnum Determines
    /// which kind of queries are to
    /// be loaded.
    /// </summary>
    public enum ShowQueriesEnum
    { All = 0, Old = 1, New = 2 }
}
