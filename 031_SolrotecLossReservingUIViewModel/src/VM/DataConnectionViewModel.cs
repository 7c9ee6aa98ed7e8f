/*
 * Holds the state of a data-connection dialog that creates segments, refreshes them, or picks
 * source segments from a list. The constructor fixes the selection mode and passes it to the query
 * view model. InitSegments fills the list from segments that have a data link with a query
 * reference, and GetSelectedSegments later yields the ones the user ticked. IsCreatingSegments is
 * derived from the other two mode flags, so it holds only when neither refresh nor source
 * selection is on.
 */
using Prirebex.ViewModel;
using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Infrastructure;
using Belnevan.Client.Common.Interfaces;
using Prism.Interactivity.InteractionRequest;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class DataConnectionViewModel : DialogViewModel, ISupportMultipleChoiceSingleSelection
    {
        #region Edit Data Source
        public SegmentRefViewModel Queries { get; private set; }
        public bool ShowRefreshControls { get; set; }
        #endregion

        #region Common
        public bool IsCreatingSegments { get { return !ShowRefreshControls && !IsSelectingSourceSegment; } }

        public List<DateTime> AvailableDates { get; set; }
        public DateTime? SelectedDate { get; set; }

        public bool LastDiagonalOnly { get; set; }
        #endregion

        #region Source Segment Selector

        public DateTime CurrentDate { get; set; }
        public bool IsSelectingSourceSegment { get; private set; }
        /// <summary>
        /// Under the interface's name, the view model counts as active only in source-selection
        /// mode.
        /// </summary>
        bool ISupportMultipleChoiceSingleSelection.IsActive { get { return IsSelectingSourceSegment; } }

        public List<SegmentToLoad> Segments { get; private set; }

        #endregion

        #region Constructors

        public DataConnectionViewModel(bool isSelectingSourceSegment = false)
        {
            // This is set before Queries is built, because the SegmentRefViewModel receives this
            // flag.
            IsSelectingSourceSegment = isSelectingSourceSegment;
            Queries = new SegmentRefViewModel(IsSelectingSourceSegment);

            AvailableDates = new List<DateTime>();
            SelectedDate = null;

            ShowRefreshControls = false;

            Segments = new List<SegmentToLoad>();
        }


        #endregion

        #region Public Methods
        
        /// <summary>
        /// Entries are appended without clearing Segments, so each call adds to whatever is already
        /// there.
        /// </summary>
        public void InitSegments(IEnumerable<Segment> segments)
        {
            foreach (var segment in segments)
            {
                // Segments lacking a data link or query reference are skipped. The cast to object
                // makes the null test a plain reference comparison, bypassing any overloaded !=
                // operator.
                if ((object)segment.DataLink != null && segment.DataLink.QueryRef != null)
                    Segments.Add(new SegmentToLoad
                    {
                        Segment = segment,
                        Name = segment.Name,
                        DimensionValues = String.Join("_", segment.DataLink.SplitKey.Select(kvp => kvp.Value))
                    });
            }
        }

      
        /// <summary>
        /// The iterator is deferred, so IsSelected is read when the result is enumerated, not when
        /// this is called.
        /// </summary>
        public IEnumerable<ISegment> GetSelectedSegments()
        {
            foreach (var segment in Segments)
            {
                if (segment.IsSelected)
                    yield return segment.Segment;
            }
        } 
        #endregion
    }

}
