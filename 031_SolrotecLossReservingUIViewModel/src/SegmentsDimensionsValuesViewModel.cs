/*
 * Shows each segment's dimension values as bindable rows, one column per dimension name. The
 * constructor fills a RecordList with DimensionInfo.Copy() for every segment. RecordList
 * implements ITypedList, so a binding consumer asks it, not DimensionInfo, for the columns and
 * gets one DimensionPropertyDescriptor per dimension. Each descriptor reads and writes its value
 * through the DimensionInfo indexer, keyed by dimension name.
 */
using Solrotec.LossReserving.UI.ViewModel;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class SegmentsDimensionsValuesViewModel : BindableBase
    {
        private List<string> _dimensions;
        private RecordList _segmentDimensions;

        public SegmentsDimensionsValuesViewModel(List<string> dimensions, List<Segment> segments)
        {
            _dimensions = dimensions;

            InitializeSegmentDimensions(segments);
        }

        public List<string> Dimensions { get { return _dimensions; } }

        public RecordList SegmentDimensions { get { return _segmentDimensions; } }

        protected void InitializeSegmentDimensions(List<Segment> segments)
        {
            var list = new RecordList(_dimensions);

            list.AddRange(segments.Select(s => s.DimensionInfo.Copy()));

            _segmentDimensions = list;
        }

        public class RecordList : List<DimensionInfo>, ITypedList
        {
            private PropertyDescriptorCollection _dimensions;

            public RecordList(IEnumerable<string> dimensions)
            {
                // Descriptors are named by position while the dimension name is the indexer key:
                // for dimensions Segment and Line, column D0 reads di["Segment"] and D1 reads
                // di["Line"].
                _dimensions = new PropertyDescriptorCollection(
                    dimensions.Select((dn, i) => new DimensionPropertyDescriptor($"D{i}", dn)).ToArray());
            }

            /// <summary>
            /// listAccessors is ignored, so the same columns are returned for any nested list.
            /// </summary>
            public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
            {
                return _dimensions;
            }

            public string GetListName(PropertyDescriptor[] listAccessors)
            {
                return String.Empty;
            }
        }

        private class DimensionPropertyDescriptor : PropertyDescriptor
        {
            private readonly string dimensionName;
            public DimensionPropertyDescriptor(string name, string dimName) : 
                base(name, null)
            {
                this.dimensionName = dimName;
            }

            public override Type ComponentType
            {
                get
                {
                    return typeof(Type);
                }
            }

            public override bool IsReadOnly
            {
                get
                {
                    // Only the column for the dimension named exactly Segment is read-only, and
                    // every other column can be edited.
                    return (dimensionName == "Segment");
                }
            }

            public override Type PropertyType
            {
                get
                {
                    return typeof(String);
                }
            }

            public override bool CanResetValue(object component)
            {
                return true;
            }

            public override object GetValue(object component)
            {
                var di = component as DimensionInfo;
                // A component that is not a DimensionInfo reads as an empty string instead of
                // throwing.
                return (di != null) ? di[dimensionName] : String.Empty;
            }

            public override void ResetValue(object component)
            {
                var di = component as DimensionInfo;
                if (di != null)
                    di[dimensionName] = String.Empty;
            }

            public override void SetValue(object component, object value)
            {
                var di = component as DimensionInfo;
                if (di != null)
                    di[dimensionName] = value?.ToString() ?? String.Empty;
            }

            public override bool ShouldSerializeValue(object component)
            {
                // Returning false reports that no row holds a value that needs to be serialized.
                return false;
            }
        }
    }
}
