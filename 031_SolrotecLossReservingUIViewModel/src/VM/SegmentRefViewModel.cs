using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prirebex.ViewModel;
using Prism.Mvvm;
using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// A node of the tree of segments a data source offers (the root, made by the constructor,
    /// holds the profiles once loaded), with the splits of the node's segment for the user to
    /// pick. The splits grid shows a column per dimension of the data set; a dimension a split
    /// does not break down shows as rolled up. Splits of a profile that loads lazily are fetched
    /// when the grid first shows them. When picking a source segment only one split is chosen,
    /// otherwise any number.
    /// </summary>
    public class SegmentRefViewModel : BindableBase
    {
        private static readonly StringRecordSet NoSplits = new StringRecordSet { FieldNames = new string[0], Records = new List<string[]>() };

        private readonly bool _selectingSource;
        private string[] _dimensions = new string[0];
        private StringRecordObservableCollection _splits;
        private bool _splitsLoaded;

        public SegmentRefViewModel(bool selectingSource)
        {
            _selectingSource = selectingSource;
            Name = string.Empty;
        }

        private SegmentRefViewModel(ISegmentRef segmentRef, string[] dimensions, bool selectingSource)
        {
            _selectingSource = selectingSource;
            _dimensions = dimensions;
            SegmentRef = segmentRef;
            Name = segmentRef.Name;
            foreach (var child in segmentRef.Segments ?? new List<ISegmentRef>())
            {
                Segments.Add(new SegmentRefViewModel(child, dimensions, selectingSource));
            }
        }

        public string Name { get; }

        /// <summary>
        /// The data source's segment; null at the root.
        /// </summary>
        public ISegmentRef SegmentRef { get; }

        public ObservableCollection<SegmentRefViewModel> Segments { get; } = new ObservableCollection<SegmentRefViewModel>();

        public StringRecordObservableCollection Splits
        {
            get { return _splits; }
            private set { SetProperty(ref _splits, value); }
        }

        /// <summary>
        /// Builds the tree of the profiles; the splits of profiles that do not load lazily are
        /// fetched at once.
        /// </summary>
        public async Task Load(IEnumerable<ClassField> classFields, IEnumerable<ISegmentRef> profiles)
        {
            _dimensions = (classFields ?? Enumerable.Empty<ClassField>()).Select(c => c.Name).ToArray();
            Segments.Clear();
            foreach (var profile in profiles)
            {
                Segments.Add(new SegmentRefViewModel(profile, _dimensions, _selectingSource));
            }

            foreach (var node in Nodes().Where(n => n.SegmentRef != null))
            {
                if (node.SegmentRef is ISupportLazyLoading lazy && lazy.ShouldLazyLoad)
                {
                    var placeholder = node.MakeSplits(NoSplits);
                    placeholder.SetLazyAction(node.LoadSplits);
                    node.Splits = placeholder;
                }
                else
                {
                    await node.LoadSplits();
                }
            }
        }

        /// <summary>
        /// The dimensions of the data set, in its order.
        /// </summary>
        public IList<string> GetDimensions()
        {
            return _dimensions.ToList();
        }

        /// <summary>
        /// A load request for every segment with chosen splits.
        /// </summary>
        internal IEnumerable<SegmentRequest> GetSelected()
        {
            foreach (var node in Nodes().Where(n => n._splitsLoaded))
            {
                var chosen = node.Splits.Where(s => s.IsSelected).Select(s => s.Item).ToList();
                if (chosen.Count > 0)
                {
                    yield return new SegmentRequest
                    {
                        QueryRef = node.SegmentRef.DataRef,
                        SelectedSplits = new StringRecordSet { FieldNames = node.Splits.FieldNames, Records = chosen },
                    };
                }
            }
        }

        /// <summary>
        /// Ticks or unticks every split of every segment below this node (Select All / Unselect
        /// All); splits not fetched yet are fetched first when ticking.
        /// </summary>
        public async Task SelectAll(bool isSelected)
        {
            foreach (var node in Nodes().Where(n => n.Splits != null).ToList())
            {
                if (isSelected && node.Splits.IsLazy)
                {
                    await node.Splits.DoLazyAction();
                }
                foreach (var split in node.Splits)
                {
                    split.IsSelected = isSelected;
                }
            }
        }

        /// <summary>
        /// This node and every node below it.
        /// </summary>
        public IEnumerable<SegmentRefViewModel> Nodes()
        {
            yield return this;
            foreach (var node in Segments.SelectMany(s => s.Nodes()))
            {
                yield return node;
            }
        }

        /// <summary>
        /// The node of the data source segment queryRef names, if it is in the tree.
        /// </summary>
        public SegmentRefViewModel Find(string queryRef)
        {
            return Nodes().FirstOrDefault(n => n.SegmentRef != null && n.SegmentRef.DataRef == queryRef);
        }

        private async Task LoadSplits()
        {
            var data = SegmentRef.Splits == null ? null : await SegmentRef.Splits;
            Splits = MakeSplits(data ?? NoSplits);
            _splitsLoaded = true;
        }

        private StringRecordObservableCollection MakeSplits(StringRecordSet data)
        {
            var splits = new StringRecordObservableCollection(data, _dimensions, r => false);
            if (_selectingSource)
            {
                foreach (var split in splits)
                {
                    split.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == nameof(SelectableItem<string[]>.IsSelected) && ((SelectableItem<string[]>)s).IsSelected)
                        {
                            foreach (var other in splits.Where(o => o != s))
                                other.IsSelected = false;
                        }
                    };
                }
            }
            return splits;
        }
    }
}
