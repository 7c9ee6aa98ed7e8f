/*
 * Wraps a data adapter as one series of a method chart. When the adapter is a method model
 * adapter, the constructor copies its row index and order and subscribes to its chart type, order
 * and visibility, so a change to any of them makes the owning chart rebuild its ordered series.
 */
using System.Diagnostics.CodeAnalysis;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Data.MethodModel;
using Solrotec.LossReserving.UI.Graphs.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Controls.ViewModel
{
    [ExcludeFromCodeCoverage]
    internal class MethodChartSeriesVM<TAdapter> : ChartSeriesBaseVM<TAdapter>, IMethodChartSeriesVM<TAdapter>
    {
        private readonly IMethodChartVM _chartVm;

        private int _order;
        /// <summary>
        /// Set through SetProperty, so bindings are told of each change.
        /// </summary>
        public int StackingOrder
        {
            get { return _order; }
            set { SetProperty(ref _order, value); }
        }

        public MethodChartSeriesVM(IMethodChartVM chartVm, TAdapter adapter)
            : base(chartVm, adapter)
        {
            _chartVm = chartVm;

            // TAdapter has no constraint, so it is boxed to object before the interface test;
            // adapters of other kinds return here with no source index, order or subscriptions.
            var methodAdapter = (object)adapter as IMethodModelAdapter;
            if (methodAdapter == null) return;

            SourceIndex = methodAdapter.RowIndex;
            StackingOrder = methodAdapter.Order;
            // Each subscription is added to Anchors so it stays with this series.
            Anchors.Add(methodAdapter.WhenPropertyChanged(_ => _.ChartType, _ => _chartVm.CreateOrderedChartSeries()));
            Anchors.Add(methodAdapter.WhenPropertyChanged(_ => _.Order, _ => _chartVm.CreateOrderedChartSeries()));
            Anchors.Add(methodAdapter.WhenPropertyChanged(_ => _.IsVisible, _ => _chartVm.CreateOrderedChartSeries()));
        }
    }
}
