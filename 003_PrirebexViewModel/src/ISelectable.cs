namespace Prirebex.ViewModel
{
    /// <summary>
    /// Provide an indicator for whether the item has been selected.  At present
    /// this is generally used to control whether a check-box has been selected.
    /// </summary>
    public interface ISelectable
    {
        /// <summary>
        /// Whether this item has been selected.  In the Artemis UI, this is
        /// usually controlled by a check-box.
        /// </summary>
        bool IsSelected { get; set; }
    }
}
