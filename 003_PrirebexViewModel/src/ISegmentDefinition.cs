using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;

namespace Prirebex.ViewModel
{
    /// <summary>
    /// This primarily contains a subset of members used by the UI of the SegmentDefinition class in the Model folder.
    /// Ideally, the UI classes will reference this interface instead of the Model classes.
    /// This way, it is easier to decouple the View from the database implementation detail.
    /// Another way to look at it would be to say that the UI binds to properties rather than columns.
    /// </summary>
    public interface ISegmentDefinition
    {
        /// <summary>
        ///  Indicates what the Name is
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Indicates what the segment's Description is
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Indicates what the segment's Uid is
        /// This is only a Uid and not an Id because a toplevel
        /// command model client should know nothing about segment definition resolution.
        /// Therefore, Id isn't meannigful in this context.
        /// </summary>
        string Uid { get; set; }

        /// <summary>
        /// Specifies the number of periods will be used to extrapolate paid to ultimate.
        /// </summary>
        int NumberOfPeriodsForPaymentPatternExtrapolation { get; set; }

        /// <summary>
        /// Specifies the age increment of the segment.
        /// </summary>
        AgeIncrementEnum AgeIncrement { get; set; }

        /// <summary>
        /// Specifies whether the model should use default model selections
        /// </summary>
        bool UseDefaultModelSelections { get; set; }

        /// <summary>
        /// The layer of the segment
        /// </summary>
        string Layer { get; set; }

        /// <summary>
        /// Specifies the view-state giving rise to the last view of this segment
        /// </summary>
        Dictionary<int, ExhibitViewState> ExhibitViewState { get; }

        /// <summary>
        /// Formula-driven input source settings for this segment, keyed by an integer. The
        /// interface exposes only a getter, so callers change entries inside the dictionary rather
        /// than replacing it. ExhibitViewState follows the same pattern. Both dictionaries belong
        /// to the segment and are shared with every caller that reads them.
        /// </summary>
        Dictionary<int, FormulaDrivenSourceSetting> FD_InputSourceDictionary { get; }


    }
}
