/*
 * Builds the chart series for a method model: one adapter per non-weight column, plus three extra
 * adapters for the auto-selected, override and target series when the model has an auto-selector.
 * The adapters are created once on first request, cached, added to Anchors and used as the label
 * sources. The number format follows the visible adapter with the lowest order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.MethodModel
{
    public class MethodModelSeriesProvider : SeriesProviderBase, IMethodModelSeriesProvider
    {

        private readonly IMethodModel _model;
        private ReadOnlyCollection<MethodModelAdapter> _methodModelAdapters;
        private const int SummaryReportColumnsCount = 3;

        public MethodModelSeriesProvider(IMethodModel model, IDisplaySettings displaySettings)
            : base(model, displaySettings)
        {
            _model = model;
            Anchors.AddRange(GetMethodModelAdapters());

            ForceLabelsRecalculation(true);
        }

        #region Overrides of SeriesProviderBase
        public override NotifyCollection<ILabelPosition> LabelsSource
        {
            get;
            set;
        }

        #region Overrides of SeriesProviderBase

        public override DataSourceType DataSourceType => DataSourceType.Methods;

        #endregion

        public override string XAxisName => LabelsNames.Simplify(((IMethodModel)SourceModelBase).Axis.Name);

        /// <summary>
        /// Falls back to N when no adapter is visible.
        /// </summary>
        public override string NumberFormat => GetMethodModelAdapters().OrderBy(x => x.Order).FirstOrDefault(x => x.IsVisible)?.NumberFormat ?? "N";

        protected override IEnumerable<IDataAdapter> GetLabelsSourceAdapters()
        {
            return GetMethodModelAdapters();
        }
        #endregion

        public ReadOnlyCollection<MethodModelAdapter> GetMethodModelAdapters()
        {
            // Column indexes come from ExcludeWeightColumns; e.g. five columns with column 2 a
            // weight, plus an auto-selector, give indexes 0, 1, 3, 4, 5, 6 and 7.
            return _methodModelAdapters ?? (_methodModelAdapters = ExcludeWeightColumns(_model).Select(index => new MethodModelAdapter(this, index)).ToList().AsReadOnly());
        }

        private IEnumerable<int> ExcludeWeightColumns(IMethodModel model)
        {
            int count = model.Columns.Count;
            for (int c = 0; c < count; c++)
            {
                if (model.Columns[c].Type != SeriesType.Weight)
                    yield return c;
            }

            // The extra indexes start at the column count, matching how MethodModelAdapter maps
            // count, count+1 and count+2 to the auto-selector series.
            if (model.AutoSelector != null)
            {
                // auto-selected column
                yield return count;

                // override column
                yield return count + 1;

                // target column
                yield return count + 2;
            }
        }

        public void ResetSeriesSelection(){}

        public IMethodModel SourceModel => SourceModelBase as IMethodModel;
    }
}
