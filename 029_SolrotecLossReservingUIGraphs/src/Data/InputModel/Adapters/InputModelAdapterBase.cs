/*
 * Adapts an input model's triangle to the single-value adapter interface, reading and writing
 * cells through either its cumulative or its incremental table. The AsCumulative flag picks which
 * table is preferred. When the preferred table is null the other one is used, and changing the
 * flag refills the adapter's values from its cells. Cells whose state is Unknown read as NaN, and
 * no cell here can be excluded.
 */
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.InputModel.Adapters
{
    public abstract class InputModelAdapterBase : SingleValueDataAdapterBase<IInputModel>, IInputModelAdapter
    {
        #region Fields

        private bool _asCumulative;

        #endregion

        #region Constructors

        protected InputModelAdapterBase(ISeriesProvider provider)
            : base(provider)
        {
            // Starts in cumulative mode, so Triangle prefers the cumulative table until the flag
            // is cleared.
            _asCumulative = true;
        }

        #endregion

        #region Properties

        public bool AsCumulative
        {
            get
            {
                return _asCumulative;
            }
            set
            {
                // Returning on an unchanged value avoids refilling every cell value for nothing.
                if (value == _asCumulative)
                    return;

                SetProperty(ref _asCumulative, value);
                RefillValuesByCells();
            }
        }

        protected IDataTable Triangle
        {
            get
            {
                // Falls back to the other table when the preferred one is null; for example,
                // cumulative mode with no cumulative table still shows the incremental data.
                if (!AsCumulative)
                    return SourceModel.Incremental ?? SourceModel.Cumulative;

                return SourceModel.Cumulative ?? SourceModel.Incremental;
            }
        }

        #endregion

        public override string NumberFormat => SourceModel?.NumberFormat ?? "N";

        public override string GetTitle(int row)
        {
            return SourceModel.ExposureAxis.GetLabel(row);
        }

        #region Methods

        #region IInputModelAdapter

        #region Overrides of SingleValueDataAdapterBase<IInputModel>

        public override double GetValue(int row, int col)
        {
            return GetCellState(row, col) == CellState.Unknown || GetExcluded(row, col) ? double.NaN : Triangle.GetValue(row, col);
        }

        public override CellState GetCellState(int row, int col)
        {
            return Triangle.GetCellState(row, col);
        }

        public void SetExcluded(int row, int col, bool excluded)
        {
        }

        public bool GetExcluded(int row, int col)
        {
            return false;
        }

        #endregion

        #region Overrides of SingleValueDataAdapterBase

        public override void SetValue(int row, int col, double value)
        {
            Triangle.SetValue(row, col, value);
        }

        #endregion

        public bool CanExclude(int row, int column)
        {
            return false;
        }

        #endregion
        #endregion
    }
}
