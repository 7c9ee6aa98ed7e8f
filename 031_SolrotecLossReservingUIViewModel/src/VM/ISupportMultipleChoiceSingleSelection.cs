namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// Represents an interface for object that wants to behave like radio button
    /// (single selection)
    /// Make sure you also implemente IDataErrorInfo for validation
    /// </summary>
    public interface ISupportMultipleChoiceSingleSelection
    {
        /// <summary>
        /// If this is currently the active choice among mutually exclusive choices
        /// </summary>
        bool IsActive { get; }
    }
}
