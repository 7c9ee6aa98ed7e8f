/*
 * Builds the series for a box-and-whisker exhibit chart. The constructor creates a box-whisker
 * adapter, an outliers adapter and a selected-block adapter through getters that cache what they
 * create. It registers the disposable ones in Anchors and then forces the labels to be
 * recalculated. Labels come only from the box-whisker adapter, and the number format is taken from
 * the outliers adapter.
 */
using System;
using System.Linq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Entities;
using System.Collections.Generic;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel
{
	public class BoxWhiskerModelSeriesProvider : SeriesProviderBase, IBoxWhiskerModelSeriesProvider
	{
		/// <summary>
		/// Holds the three adapters in creation order. The selected-block entry can be null, and
		/// OfType&lt;IDisposable&gt; skips it when the adapters are registered for disposal.
		/// </summary>
		private readonly List<IDataAdapter> _series = new List<IDataAdapter>();
		private BoxWhiskerModelAdapter _boxWhiskerSeries;
		private OutliersDataModelAdapter _outliersSeries;
		public ExhibitGraphMode GraphMode { get; set; } 

		private SelectedAsDefaultDataAdapter _selectedDataAdapter;
		public BoxWhiskerModelSeriesProvider(IExhibitModel source, IDisplaySettings displaySettings) : base(source, displaySettings)
		{
			_series.Add(GetBoxWhiskerSeries());
			_series.Add(GetOutliersSeries());
			_series.Add(GetSelectedBlockSeries());

			Anchors.AddRange(_series.OfType<IDisposable>());

			ForceLabelsRecalculation(false);
		}
		public override string XAxisName
		{
			get
			{
				return "Development period";
			}
		}

		public override string NumberFormat
		{
			get
			{
				// Calling this creates the outliers adapter if it does not exist yet, so it never
				// returns from an empty cache.
				return GetOutliersSeries().NumberFormat;
			}
		}

		public IExhibitModel SourceModel
		{
			get { return SourceModelBase as IExhibitModel; }
		}

		public sealed override NotifyCollection<ILabelPosition> LabelsSource { get; set; } 

		public override DataSourceType DataSourceType
		{
			get
			{
				return Solrotec.LossReserving.UI.Graphs.Data.DataSourceType.BoxWhiskers;
			}
		}

		public IEnumerable<CatalogItemReference> GetComparableTables()
		{
			return Enumerable.Empty<CatalogItemReference>();
		}

		public BoxWhiskerModelAdapter GetBoxWhiskerSeries()
		{
			return _boxWhiskerSeries ?? (_boxWhiskerSeries = new BoxWhiskerModelAdapter(this));
		}
		/// <summary>
		/// A selected-block adapter is created only when the source model is an IFactorSeriesHolder
		/// whose Selected is non-null. Otherwise the null result is not cached, and each call
		/// checks the model again.
		/// </summary>
		public SelectedAsDefaultDataAdapter GetSelectedBlockSeries()
		{
			return _selectedDataAdapter ?? (_selectedDataAdapter =
				  ((SourceModel as IFactorSeriesHolder)?.Selected != null) ?
				  new SelectedAsDefaultDataAdapter(this, null) : null);
		}
		public OutliersDataModelAdapter GetOutliersSeries()
		{
			return _outliersSeries ?? (_outliersSeries = new OutliersDataModelAdapter(this));
		}

		/// <summary>
		/// Only the box-whisker series feeds the label positions. The outliers and selected series
		/// never contribute labels.
		/// </summary>
		protected override IEnumerable<IDataAdapter> GetLabelsSourceAdapters()
		{
			return new[] { GetBoxWhiskerSeries() };
		}
	}
}
