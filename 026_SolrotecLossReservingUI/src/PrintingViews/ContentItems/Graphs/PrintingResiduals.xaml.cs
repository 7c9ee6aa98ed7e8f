/*
 * A printable residual-graph view. When its data context changes, it wraps the context in a
 * residual view model and fills the development, accident and calendar axes from the table
 * metadata. It tags each development-period label with a heterogeneity group number and binds
 * three mean-residual series, each of which switches source on the point set's "Before" or "After"
 * state. It then shows the "After" state, and disposing detaches the helper's data sources.
 */
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.GridViewSource;
using Solrotec.LossReserving.UI.Common.Printing;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.Controls.Graph;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.ViewModel.VM;
using System.Windows.Controls.DataVisualization.Charting;

namespace Solrotec.LossReserving.UI.PrintingViews.ContentItems.Graphs
{
	public partial class PrintingResiduals : GraphView, IProvideGrid, IDisposePrint, IPrintTitle
	{
		private readonly ResidualGraphVM _residuals = new ResidualGraphVM();
		private GraphDataObject graphdata;
		private GraphHelper helper;
		private IGridDataSource<double> heteroViewSource = null;
		private List<DevPeriodLabel> devAxisMarks;
		public PrintingResiduals()
		{
			this.InitializeComponent();
			// Collects every TransitioningGraphData declared in this view's resources.
			_allData = base.Resources.Values.OfType<TransitioningGraphData>().ToList();
			this.SizeToContentPanel = this.LayoutRoot;

			this.SetContextForCharts(_residuals);
		}

		protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			base.OnDataContextChanged(sender, e);

			graphdata = GraphDataObject.GetInstance(DataContext);
			var data = DataContext as IResidualGraphDataSet;
			_residuals.Data = data;

			// Must run before SetLabels, because WrapAxisLabel reads heteroViewSource while
			// building the development axis labels.
			InitHeteroRegistry(graphdata == null ? null : graphdata.HeteroAdjTable);
			SetLabels();
			if (graphdata != null && graphdata.UsesAgeToAgeDevelopment)
			{
				this.XAxisDev.LabelType = typeof(AgeToAgeAxisLabel);
			}

			helper = new GraphHelper(this.Resources);

			// When graphdata is null, SetGraphData returns before binding anything, so the Y axes
			// are not rescaled.
			SetGraphData(graphdata, helper, data == null ? null : data.Outliers);

			// The override below also copies the state name into _residuals, so the view model
			// follows the visual state.
			GoToState("After");
		}

		protected override void GoToState(string stateName)
		{
			base.GoToState(stateName);

			_residuals.State = stateName;
		}

		private void SetLabels()
		{
			var table = (ITableMetadata)DataContext;
			if (table == null) return;
			devAxisMarks = table.DevPeriods.Select(WrapAxisLabel).ToList();
			XAxisDev.Values = devAxisMarks.ToList<IGraphAxisMark>();
			XAxisAccident.Values = table.AccSerialDates;
			XAxisCalendar.Values = table.CalSerialDates;
			var expFormatString = table.ExpFormatString;
			XAxisAccident.FormatString = expFormatString;
			XAxisCalendar.FormatString = expFormatString;
		}
		/// <summary>
		/// idx is the label's position in DevPeriods. The group number comes from row 0, column idx
		/// of the hetero grid, and is -1 when there is no hetero table or idx is past the grid
		/// width (width 5, idx 7 gives -1).
		/// </summary>
		private DevPeriodLabel WrapAxisLabel(double d, int idx)
		{
			var l = new DevPeriodLabel(d);
			if (heteroViewSource != null && idx < heteroViewSource.Width)
				l.GroupNumber = (int)heteroViewSource[0, idx];
			else
				l.GroupNumber = -1;
			return l;
		}

		private void SetYAxes()
		{
			// Starting at 1.0 keeps every Y axis at least ±1.1 wide even when all residuals are
			// small.
			var max = 1.0;
			foreach (var range in new[] { _residuals.ByDevPeriod, _residuals.ByExpPeriod, _residuals.ByPayPeriod, _residuals.ByPredicted, }.Select(p => p.GetRange(new PropertyPath("Y"))))
			{
				// Uses the larger magnitude so all four axes are symmetric around zero: range -3.0
				// to 2.0 gives bound 3.0, scaled to 3.3, so each axis spans -3.3 to 3.3.
				double bound = Math.Max(Math.Abs(range.Max), Math.Abs(range.Min));
				if (bound > max)
					max = bound;
			}
			max *= 1.1;

			Y1.Maximum = Y2.Maximum = Y3.Maximum = Y4.Maximum = max;
			Y1.Minimum = Y2.Minimum = Y3.Minimum = Y4.Minimum = -max;
		}



		private void SetGraphData(GraphDataObject graphdata, GraphHelper helper, OutlierTable outliers)
		{
			if (graphdata == null) return;
			// Each source is picked per point set by its state name. Any state other than "Before"
			// or "After" throws InvalidOperationException.
			helper.SetDataSource("MeanData1", (PointSet ps) =>
			{
				switch (ps.StateName)
				{
					case "Before": return graphdata.MeanResidPriorToHeteroDevl;
					case "After": return (graphdata.MeanResidAfterHeteroDevl);
					default: throw new InvalidOperationException();
				}
			});

			helper.SetDataSource("MeanData2", (PointSet ps) =>
			{
				switch (ps.StateName)
				{
					case "Before": return graphdata.MeanResidPriorToHeteroExpo;
					case "After": return (graphdata.MeanResidAfterHeteroExpo);
					default: throw new InvalidOperationException();
				}
			});

			helper.SetDataSource("MeanData3", (PointSet ps) =>
			{
				switch (ps.StateName)
				{
					case "Before": return graphdata.MeanResidPriorToHeteroCalr;
					case "After": return (graphdata.MeanResidAfterHeteroCalr);
					default: throw new InvalidOperationException();
				}
			});

			// Runs after the sources are registered so the ranges read from _residuals reflect the
			// bound data.
			SetYAxes();
		}
		private void InitHeteroRegistry(HeteroAdjGroupsTable table)
		{
			this.heteroViewSource = table == null ? null : GridViewSource.Get<double>(table, "RowData7");
		}

		protected override string StateToTitle(string stateName)
		{
			// Any state other than "Before", null included, yields "After".
			return "Before".Equals(stateName) ? "Prior to" : "After";
		}

		#region IProvideGrid Members

		public FrameworkElement GetPrintRoot()
		{
			return this.LayoutRoot;
		}


		public void Dispose()
		{
			if (helper != null)
				helper.DetachAll();
		}

		#endregion

		protected virtual string AdjustTitle(string title)
		{
			// The title is used as a format string, with {0} replaced by "After".
			return string.Format(title, "After");
		}
		/// <summary>
		/// Plain tables return their title unchanged, paid and incurred residual sets go through
		/// AdjustTitle, and any other context gives an empty string.
		/// </summary>
		public string GetTableName()
		{
			var table = DataContext as Table;
			if (table != null)
				return table.Title;

			var pSet = DataContext as ResidualGraphs.PaidSet;
			if (pSet != null)
			{
				return AdjustTitle(pSet.Title);

			}

			var iSet = DataContext as ResidualGraphs.IncdSet;
			if (iSet != null)
			{

				return AdjustTitle(iSet.Title);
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
	}
}
