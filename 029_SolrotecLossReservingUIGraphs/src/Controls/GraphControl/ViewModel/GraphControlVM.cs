/*
 * Builds the view model behind one graph. The constructor stores the series provider and picks a
 * chart view model from the provider's data source type and graph mode. Only after Chart is set
 * does it create the toolbar and the style manager, and the style manager is given that chart. The
 * same object supplies print titles, taking the table name, titles and object type from the
 * provider's catalog reference and segment. Teardown is added to Anchors through
 * Disposable.Create, so UnlinkFromSources runs when that entry is disposed.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using Prirebex.ViewModel;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Common.Printing;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Controls.BoxWhiskerChart.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Controls.GraphStyleManager.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Controls.InputChart.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Controls.RatioToUltimateChart.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Controls.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Data;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel;
using Solrotec.LossReserving.UI.Graphs.Data.InputModel;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.MethodModel;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;

namespace Solrotec.LossReserving.UI.Graphs.Controls.GraphControl.ViewModel
{
	internal class GraphControlVM : NotifiableBase, IGraphControlVM, IPrintTitle
	{
		#region Fields

		/// <summary>
		/// Mirrors the RPID of the provider's catalog reference, and is -1 when the provider, its
		/// source model or its catalog reference is null.
		/// </summary>
		private int _rpid;
		private string _type;
		private bool _isEnableSettingsButton;
		private bool _settingsLikeSlider;
		private ISeriesProvider _model;
		private IGraphToolbar _toolbar;
		private IChartBaseVM _chart;
		private IGraphStyleManager _styleManager;

		#endregion

		#region Properties

		public int Rpid
		{
			get { return _rpid; }
			private set { SetProperty(ref _rpid, value); }
		}

		public string Type
		{
			get { return _type; }
			set { SetProperty(ref _type, value); }
		}

		public bool IsEnableSettingsButton
		{
			get { return _isEnableSettingsButton; }
			set { SetProperty(ref _isEnableSettingsButton, value); }
		}

		public bool SettingsLikeSlider
		{
			get { return _settingsLikeSlider; }
			set { SetProperty(ref _settingsLikeSlider, value); }
		}

		public ISeriesProvider Model
		{
			get { return _model; }
			set
			{
				if (SetProperty(ref _model, value))
				{
					// Recomputed only when SetProperty reports a real change; for example,
					// assigning a null provider yields Rpid -1.
					Rpid = _model?.SourceModelBase?.CatalogRef?.RPID ?? -1;
				}
			}
		}

		public IGraphToolbar RootToolbar
		{
			get { return _toolbar; }
			set { SetProperty(ref _toolbar, value); }
		}

		public IChartBaseVM Chart
		{
			get { return _chart; }
			set { SetProperty(ref _chart, value); }
		}

		public IGraphStyleManager StyleManager
		{
			get { return _styleManager; }
			set { SetProperty(ref _styleManager, value); }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// The provider must not be null, because DataSourceType is read from it directly. A type
		/// outside the four handled values throws ArgumentOutOfRangeException before the toolbar or
		/// style manager exist.
		/// </summary>
		public GraphControlVM(ISeriesProvider model)
		{
			Model = model;
			// This default is set before the setup methods because they may switch it off again.
			IsEnableSettingsButton = true;

			if (Model.DataSourceType == DataSourceType.Data)
			{
				SetupInputChartVM(model as IInputModelSeriesProvider);
			}
			else if (Model.DataSourceType == DataSourceType.Methods)
			{
				SetupMethodChartVM(model as IMethodModelSeriesProvider);
			}
			else if (Model.DataSourceType == DataSourceType.Exhibits)
			{
				SetupExhibitsChartVM((IExhibitModelSeriesProvider)model);
			}
			else if (Model.DataSourceType == DataSourceType.BoxWhiskers)
			{
				SetupBoxWhiskerChartVM(model);
			}
			else
			{
				throw new ArgumentOutOfRangeException();
			}

			// Built after chart setup because GraphStyleManagerVM receives Chart, which is null
			// until one of the setup methods runs.
			RootToolbar = new GraphToolbarVM(this);
			StyleManager = new GraphStyleManagerVM(Chart);

			Anchors.Add(Disposable.Create(UnlinkFromSources));
		}

		/// <summary>
		/// Accepts only a provider that implements the box-whisker interface and reports
		/// BoxWhiskerChart mode, and throws otherwise. The settings button is turned off for this
		/// chart.
		/// </summary>
		private void SetupBoxWhiskerChartVM(ISeriesProvider model)
		{
			if ((model as IBoxWhiskerModelSeriesProvider)?.GraphMode == ExhibitGraphMode.BoxWhiskerChart)
			{
				Type = "BoxWhisker";
				IsEnableSettingsButton = false;
				Chart = new BoxWhiskerChartVM(this, (IBoxWhiskerModelSeriesProvider)Model);
			}
			else
			{
				throw new ArgumentOutOfRangeException();
			}
		}

		private void SetupExhibitsChartVM(IExhibitModelSeriesProvider model)
		{
			// Reads the mode from Model, which the constructor set to the same provider as the
			// parameter. A null mode means the provider lacks the exhibit interface.
			var mode = (Model as IExhibitModelSeriesProvider)?.GraphMode;

			if (mode != null)
			{
				// Ratio-to-ultimate and report graphs use slider-style settings, while
				// average-and-range charts leave SettingsLikeSlider false.
				switch (mode.Value)
				{
					case ExhibitGraphMode.RatioToUltimateChart:
						Type = "RatioToUltimate";
						SettingsLikeSlider = true;
						Chart = new RatioToUltimateChartVM(this, model);
						break;
					case ExhibitGraphMode.ReportGraph:
						Type = "SeriesAsRows";
						SettingsLikeSlider = true;
						Chart = new SeriesAsRowsChartVM(this, model);
						break;
					case ExhibitGraphMode.AverageAndRangeChart:
						Type = "SeriesAsColumns";
						Chart = new SeriesAsColumnsChartVM(this, model);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			else
				throw new ArgumentOutOfRangeException();
		}

		private void SetupMethodChartVM(IMethodModelSeriesProvider model)
		{
			Type = "Method";
			Chart = new MethodChartVM(this, model);
		}

		private void SetupInputChartVM(IInputModelSeriesProvider model)
		{
			Type = "Input";
			// The settings button stays enabled only in DataGraph mode.
			IsEnableSettingsButton = model.GraphMode == InputGraphMode.DataGraph;
			SettingsLikeSlider = true;
			Chart = new InputChartVM(this, model);
		}
		#endregion

		/// <summary>
		/// Disposes the provider, chart and toolbar and drops the references. It clears the fields
		/// directly, so no change notifications are raised. The style manager is only released, not
		/// disposed.
		/// </summary>
		private void UnlinkFromSources()
		{
			_model.Dispose();
			_model = null;
			_chart.Dispose();
			_chart = null;
			_toolbar.Dispose();
			_toolbar = null;
			_styleManager = null;
		}

		/// <summary>
		/// Returns the catalog name, or an empty string when there is no provider or source model.
		/// </summary>
		public string GetTableName()
		{
			if (Model?.SourceModelBase != null)
			{
				return Model.SourceModelBase.CatalogRef.Name;
			}

			return string.Empty;
		}

		public string GetTableFootnote()
		{
			return string.Empty;
		}

		public bool PrintsFootnote()
		{
			return false;
		}

		/// <summary>
		/// Joins Title and state: Title "Paid" with state "Q4" gives "Paid - Q4". A blank state
		/// returns Title alone, and a blank Title returns the state alone.
		/// </summary>
		public string GetStateTitle(string stateName)
		{
			if (string.IsNullOrWhiteSpace(stateName))
			{
				return Title;
			}
			
			if (string.IsNullOrWhiteSpace(Title))
			{
				return stateName;
			}

			return Title + " - " + stateName;
		}

		/// <summary>
		/// Unlike GetTableName, these properties read the chain without null checks.
		/// </summary>
		public string SegmentName => Model.SourceModelBase.Segment.Name;
		public string Title => Model.SourceModelBase.CatalogRef.Name;

		public string ObjectType
		{
			get
			{
				// Report entries always print as "Reports".
				if (Model.SourceModelBase.CatalogRef.ObjectType == Prirebex.Model.DataObjectType.Report)
				{
					return "Reports";
				}

				// Box-whisker sources are grouped with exhibits; every other type prints its enum
				// name, so Methods becomes "Methods".
				return (Model.DataSourceType == DataSourceType.BoxWhiskers) ? "Exhibits" : Model.DataSourceType.ToString();
			}
		}
		public string CompositeTitle => Chart.CompositeTitle;

		/// <summary>
		/// CompositeTitle is computed from Chart and cannot notify on its own, so callers raise its
		/// change notification through this method.
		/// </summary>
		public void NotifyCompositeTitleChanging()
		{
			OnPropertyChanged(() => CompositeTitle);
		}
	}
}
