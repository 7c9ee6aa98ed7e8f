namespace Solrotec.LossReserving.UI.Common
{
    using System.ComponentModel;

    /// <summary>
    /// Supports communication between loss library and grid.
    /// </summary>
    public interface ISupportTitle : INotifyPropertyChanged
    {
        /// <summary>
        /// Title and CompositeTitle are raised through PropertyChanged, so bindings refresh when
        /// they change.
        /// </summary>
        string SegmentName { get; }

        string Title { get; }

        /// <summary>
        /// Gives the title to show for the named state.
        /// </summary>
        string GetStateTitle(string stateName);

        string ObjectType { get; }

        string CompositeTitle { get; }


    }
}
