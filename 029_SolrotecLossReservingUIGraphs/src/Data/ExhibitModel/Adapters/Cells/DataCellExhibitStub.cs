/*
 * A placeholder cell with a fixed value and label that ignores writes. The exhibit adapters insert
 * one at position 0, with value 0.0 and an empty label, when ZeroFirst is on.
 */
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Cells
{
    public class DataCellExhibitStub : ExhibitCellData
    {
        private readonly double _value;
        private readonly string _label;

        public DataCellExhibitStub(IExhibitDataModelAdapter adapter, double value, string label, int row, int col)
            : base(adapter, row, col, 0, 0)
        {
            _value = value;
            _label = label;
        }

        public override string  FormattedLabel
        {
            get
            {
                return _label;
            }
        }

        public override object GetValue()
        {
            return _value;
        }

        /// <summary>
        /// The value is fixed at construction, so writes are discarded.
        /// </summary>
        public override void SetValue(object val)
        {
        }
    }
}
