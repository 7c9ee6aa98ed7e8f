using System.Collections.Generic;
using System.Linq;
using Belnevan.Client.Common;
using Prirebex.ViewModel;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// One project segment and the data source segment and split it is to load from. It starts
    /// at the segment's current link where the source tree shows it; Commit makes the choice the
    /// segment's link.
    /// </summary>
    public class TargetSegment : BindableBase
    {
        private SegmentRefViewModel _selectedSource;
        private SelectableItem<string[]> _selectedSplit;

        public TargetSegment(Segment segment, SegmentRefViewModel sources)
        {
            Segment = segment;
            Sources = sources;

            var link = segment.DataLink;
            if (link?.QueryRef != null)
            {
                _selectedSource = sources.Find(link.QueryRef);
                var key = link.SplitKey;
                var splits = _selectedSource?.Splits;
                if (splits != null && key.Length > 0)
                {
                    _selectedSplit = splits.FirstOrDefault(s => key.All(kvp =>
                    {
                        int column = System.Array.IndexOf(splits.FieldNames, kvp.Key);
                        return column >= 0 && column < s.Item.Length && s.Item[column] == kvp.Value;
                    }));
                }
            }
        }

        public Segment Segment { get; }

        public string Name => Segment.Name;

        public SegmentRefViewModel Sources { get; }

        public SegmentRefViewModel SelectedSource
        {
            get { return _selectedSource; }
            set
            {
                if (SetProperty(ref _selectedSource, value))
                    SelectedSplit = null;
            }
        }

        public SelectableItem<string[]> SelectedSplit
        {
            get { return _selectedSplit; }
            set { SetProperty(ref _selectedSplit, value); }
        }

        /// <summary>
        /// Links the segment to the chosen source segment and split (by the split's dimension
        /// values); without a chosen source segment the link stays as it was.
        /// </summary>
        public void Commit()
        {
            if (SelectedSource?.SegmentRef == null)
                return;

            var fieldNames = SelectedSource.Splits?.FieldNames ?? new string[0];
            var splitKey = SelectedSplit == null
                ? new KeyValuePair<string, string>[0]
                : fieldNames.Zip(SelectedSplit.Item, (name, value) => new KeyValuePair<string, string>(name, value)).ToArray();
            Segment.DataLink = new ExternalDataReference
            {
                QueryRef = SelectedSource.SegmentRef.DataRef,
                SplitKey = splitKey,
                LimitName = Segment.DataLink?.LimitName,
            };
        }
    }
}
