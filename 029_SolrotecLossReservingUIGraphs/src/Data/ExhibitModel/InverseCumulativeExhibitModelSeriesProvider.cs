/*
 * Builds the chart series for an exhibit model and wraps most of its data adapters in a
 * PostProcessedModelAdapter that is given this provider. The constructor fills Series from the
 * triangle, external, historical and statistics sources, then adds the selected-block, cumulative
 * and ratio-to-ultimate adapters. It then applies zero-first to every series that supports it,
 * without raising a change notification, and recalculates labels last. Setting ZeroFirst later
 * pushes the new value to each supporting series before the provider's own value is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Syncfusion.Linq;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Entities;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel
{
	public class InverseCumulativeExhibitModelSeriesProvider : ExhibitModelSeriesProvider, IInverseCumulativeExhibitModelSeriesProvider
	{
		private bool _zeroFirst;

		public InverseCumulativeExhibitModelSeriesProvider(IExhibitModel model, IDisplaySettings displaySettings)
			: base(model, displaySettings, null, false)
		{
			// Collections of series go in through AddRange, and the single adapters go in through
			// AddChecked afterwards.
			Series.AddRange(GetTriangleData());
			Series.AddRange(GetExternalSeries());
			Series.AddRange(GetHistoricalSeries());
			Series.AddRange(GetStatisticsSeries());
			
			Series.AddChecked(GetSelectedBlockSeries());
			Series.AddChecked(GetCumulativeDataModelAdapter());
			Series.AddChecked(GetRatioToUltimateModelAdapter());
			// Ties disposal of each series that implements IDisposable to the provider's anchors,
			// so the series are disposed along with the provider.
			Anchors.Add(Disposable.Create(() => Series.OfType<IDisposable>().ForEach(x => x.Dispose())));
			((ISupportsFirstZero)this).SetZeroFirstUnchecked(true);
			// Runs only after all series exist and zero-first has been applied to them.
			ForceLabelsRecalculation(false);
		}
		
		public bool ZeroFirst
		{
			get
			{
				return _zeroFirst;
			}
			set
			{
				// Child series are updated first, so they already hold the new value when
				// SetProperty stores it on the provider.
				foreach (ISupportsFirstZero zero in Series.OfType<ISupportsFirstZero>())
				{
					zero.ZeroFirst = value;
				}
				SetProperty(ref _zeroFirst, value);
			}
		}

		/// <summary>
		/// Assigns the field directly instead of calling SetProperty, which is how the constructor
		/// sets the initial value.
		/// </summary>
		void ISupportsFirstZero.SetZeroFirstUnchecked(bool value)
		{
			foreach (ISupportsFirstZero zero in Series.OfType<ISupportsFirstZero>())
			{
				zero.SetZeroFirstUnchecked(value);
			}
			_zeroFirst = value;
		}
		protected override IEnumerable<IDataAdapter> GetLabelsSourceAdapters()
		{
			// Axis labels come only from the cumulative adapter.
			return new IExhibitDataModelAdapter[] { GetCumulativeDataModelAdapter() };
		}
		protected override IExhibitDataModelAdapter CreateTriangleAdapter(int rowIndex)
		{
			return new PostProcessedModelAdapter(this, base.CreateTriangleAdapter(rowIndex));
		}
		protected override IExhibitDataModelAdapter CreateSelectedSeriesAdapter(SelectedBlockRow block)
		{
			// The ratio-to-ultimate block is returned unwrapped, while every other selected block
			// gets wrapped.
			if (block == SelectedBlockRow.RatioToUltimate)
				return base.CreateSelectedSeriesAdapter(block);

			return new PostProcessedModelAdapter(this, base.CreateSelectedSeriesAdapter(block));
		}

		protected override IExhibitDataModelAdapter CreateSelectedDataModelAdapter()
		{
			return new PostProcessedModelAdapter(this, base.CreateSelectedDataModelAdapter());
		}

		protected override IExhibitDataModelAdapter CreateExhibitDataModelAdapter(ExhibitBlockType blockType, int rowIndex)
		{
			return new PostProcessedModelAdapter(this, base.CreateExhibitDataModelAdapter(blockType, rowIndex));
		}
	}
}
