using System.Linq;
using Prirebex.Model.Interface;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Keeps a trend index (adjustment) table's configuration, its factors, cut-off and base
    /// diagonal, as an RpTrendIndex data object of its segment. A loaded or received configuration
    /// waits until the segment's model exists and is then applied to the table.
    /// </summary>
    public class TrendIndexSerializer : IDataObjectSerializer, IDelayedSerializer
    {
        private int _id;
        private double[] _factors;
        private int _cutOffIndex;
        private int _diagonalIndex;

        public TrendIndexSerializer(ISegment segment)
        {
            SegmentOwner = segment;
        }

        public ISegment SegmentOwner { get; private set; }

        /// <summary>
        /// A serializer holding the current configuration of the table, for saving.
        /// </summary>
        public static TrendIndexSerializer Load(ISegment segment, IAdjustmentModel model)
        {
            var factors = model.Factors;
            var result = new TrendIndexSerializer(segment);
            result.SetConfiguration(model.CatalogRef.RPID, new TrendIndexConfig
            {
                Factors = Enumerable.Range(0, factors.GetCount()).Select(i => (double)factors.GetValue(i)).ToArray(),
                CutOffIndex = model.CutOff,
                DiagonalIndex = model.Base
            });
            return result;
        }

        /// <summary>
        /// The table is named by its catalog id or display id.
        /// </summary>
        public void SetConfiguration(int id, TrendIndexConfig config)
        {
            _id = id;
            _factors = config.Factors;
            _cutOffIndex = config.CutOffIndex;
            _diagonalIndex = config.DiagonalIndex;
        }

        public eDataObjectType GetObjectExportID()
        {
            return eDataObjectType.RpTrendIndex;
        }

        public void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => _id, "Id");
            s.Serialize(() => _factors, "Factors");
            s.Serialize(() => _cutOffIndex, "CutOffIndex");
            s.Serialize(() => _diagonalIndex, "DiagonalIndex");
        }

        public void Apply(ISegmentModel segment)
        {
            segment.InitializeTrendIndex(_id, new TrendIndexConfig
            {
                Factors = _factors,
                CutOffIndex = _cutOffIndex,
                DiagonalIndex = _diagonalIndex
            });
        }
    }
}
