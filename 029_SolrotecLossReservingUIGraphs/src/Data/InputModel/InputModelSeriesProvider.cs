/*
 * Builds the chart series for an input model: one row adapter per exposure-axis entry plus a
 * single last-diagonal adapter, each created once on first request and then cached. The
 * constructor registers them with Anchors and computes the labels. The IsCumulative switch pushes
 * its value into every row adapter and into the last-diagonal adapter, then requests a label
 * update. GraphMode decides whether labels come from the rows (Historical) or from the last
 * diagonal, and it also sets the X axis title.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.InputModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;

namespace Solrotec.LossReserving.UI.Graphs.Data.InputModel
{
    public class InputModelSeriesProvider : SeriesProviderBase, IInputModelSeriesProvider
    {
        #region Fields

        private readonly IInputModel _model;
        private ReadOnlyCollection<RowInputModelAdapter> _rowsAdapters;
        private LastDiagonalInputModelAdapter _lastDiagonalAdapter;

        private bool _isCumulative;

        #endregion

        #region Constructors

        public InputModelSeriesProvider(IInputModel model, IDisplaySettings settingsProvider)
            : base(model, settingsProvider)
        {
            _model = model;
            _isCumulative = true;

            // Going through the caching getters here creates the adapters once and adds those same
            // instances to Anchors, so later calls return the registered objects.
            Anchors.Add(GetLastDiagonalCells());
            Anchors.AddRange(GetRowsDataAdapters());

            ForceLabelsRecalculation(false);
        }

        #endregion

        public override NotifyCollection<ILabelPosition> LabelsSource
        {
            get;
            set;
        }

        #region Overrides of SeriesProviderBase

        public override DataSourceType DataSourceType => DataSourceType.Data;

        #endregion

        public override string XAxisName
        {
            get
            {
                var axisName = string.Empty;

                var submodel = SourceModelBase as IInputModel;
                if (submodel == null)
                    return axisName;

                if (GraphMode == InputGraphMode.Historical)
                    return "Development period";

                // With more than one exposure row, the exposure axis names the X axis; otherwise
                // the development axis does.
                axisName = submodel.ExposureAxis.Count > 1 ? submodel.ExposureAxis.Name : submodel.DevelopmentAxis.Name;

                // Collapses whitespace runs to single spaces and trims the ends, e.g. "Accident
                // year " becomes "Accident year"; null or empty names pass through unchanged.
                return string.IsNullOrEmpty(axisName) ? axisName : string.Join(" ", axisName.Split().Where(p => !string.IsNullOrEmpty(p)));
            }
        }

        public override string NumberFormat => (SourceModelBase as IInputModel)?.NumberFormat ?? "N";

        public bool IsCumulative
        {
            get
            {
                return _isCumulative;
            }
            set
            {
                // An unchanged value returns early, so the adapters are not refilled and no label
                // update is requested.
                if (_isCumulative == value)
                    return;

                _isCumulative = value;
                foreach (var rowsDataAdapter in GetRowsDataAdapters())
                    rowsDataAdapter.AsCumulative = _isCumulative;

                GetLastDiagonalCells().AsCumulative = _isCumulative;

                RequestLabelsUpdates(false);
            }
        }

        public IInputModel SourceModel => (IInputModel)SourceModelBase;

        public InputGraphMode GraphMode { get; set; }

        #region Methods

        protected override IEnumerable<IDataAdapter> GetLabelsSourceAdapters()
        {
            if (GraphMode != InputGraphMode.Historical)
                return new[] { GetLastDiagonalCells() };

            return GetRowsDataAdapters().OfType<IDataAdapter>();
        }

        public LastDiagonalInputModelAdapter GetLastDiagonalCells()
        {
            // Created on the first call and cached, so every caller shares one instance.
            return _lastDiagonalAdapter ?? (_lastDiagonalAdapter = new LastDiagonalInputModelAdapter(this));
        }

        public ReadOnlyCollection<RowInputModelAdapter> GetRowsDataAdapters()
        {
            // The number of row adapters is fixed by the exposure axis size at the first call; for
            // example, 10 exposure entries give adapters for indexes 0 to 9.
            return _rowsAdapters ??
                   (_rowsAdapters =
                       Enumerable.Range(0,
                              _model.ExposureAxis.Count).Select(index => new RowInputModelAdapter(this, index))
                           .ToList().AsReadOnly());
        }

        #endregion
    }
}
