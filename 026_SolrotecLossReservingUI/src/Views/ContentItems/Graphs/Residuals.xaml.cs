/*
 * Draws residual charts for an IResidualGraphDataSet bound as DataContext and feeds that data into
 * a shared ResidualGraphVM. Each DataContext change detaches the previous GraphHelper and
 * unsubscribes the old data set. It then rebuilds the hetero group lookup, the axis labels and the
 * three mean-residual series. The series pick their source from the visual state, "Before" or
 * "After". Property changes on the data set refresh the Y axes and labels on the dispatcher. Cell
 * changes in the hetero group table update group numbers on the existing development-axis marks in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Controls.DataVisualization.Charting;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.Views;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.Controls.Graph;
using Solrotec.LossReserving.UI.ViewModel.VM;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Common;
using Range = Solrotec.LossReserving.UI.Common.Range;

namespace Solrotec.LossReserving.UI.Views.ContentItems.Graphs
{
    /// <summary>
    /// Interaction logic for Residuals.xaml
    /// </summary>
    public partial class Residuals : GraphView
    {
        private GraphDataObject graphdata;
        private GraphHelper helper;
        private ResidualGraphVM _residuals = new ResidualGraphVM();
        /// <summary>
        /// Grid view over the hetero adjustment table; row 0, column i holds the group number for
        /// development period i.
        /// </summary>
        private IGridDataSource<double> heteroViewSource;
        /// <summary>
        /// The same label objects shown on XAxisDev are kept here so OnHeteroChanged can change
        /// their GroupNumber without rebuilding the axis.
        /// </summary>
        private List<DevPeriodLabel> devAxisMarks;

        public Residuals()
        {
            InitializeComponent();
            this.SizeToContentPanel = LayoutRoot;
            this.SetContextForCharts(_residuals);
        }

        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Null on the first DataContext change; after that, the old bindings are released
            // before new ones are made.
            if (helper != null)
            {
                helper.DetachAll();
            }

            base.OnDataContextChanged(sender, e);

            graphdata = GraphDataObject.GetInstance(this.DataContext);

            if (e.OldValue is IResidualGraphDataSet oldData)
                oldData.PropertyChanged -= OnSourceDataChanged;

            var dd = DataContext as IResidualGraphDataSet;
            _residuals.Data = dd;
            if (dd != null) dd.PropertyChanged += OnSourceDataChanged;

            // A null graphdata passes null, which unhooks and clears any previous hetero source.
            InitHeteroRegistry(graphdata?.HeteroAdjTable);

            // Must follow InitHeteroRegistry, because WrapAxisLabel reads group numbers from the
            // new source.
            SetLabels();

            if (graphdata != null && graphdata.UsesAgeToAgeDevelopment)
            {
                XAxisDev.LabelType = typeof(AgeToAgeAxisLabel);
            }

            helper = new GraphHelper(this.Resources);
            SetGraphData(graphdata, helper, dd?.Outliers);

            // The hetero panel is hidden when there is no data set or it has no Hetero data.
            HeteroPanel.Visibility = dd?.Hetero == null ? Visibility.Collapsed : Visibility.Visible;
        }

        private void OnSourceDataChanged(object sender, PropertyChangedEventArgs e)
        {
            // Queued on the view's dispatcher, so the axis updates run on the UI thread after this
            // handler returns.
            this.Dispatcher.BeginInvoke(() =>
            {
                SetYAxes();
                SetLabels();
            });
        }

        public override void WindowClosed(object sender, EventArgs e)
        {
            helper.DetachAll();
            base.WindowClosed(sender, e);
        }


        protected override void GoToState(string stateName)
        {
            base.GoToState(stateName);
            // The state name also goes into the view model that holds the chart series.
            _residuals.State = stateName;
        }

        private void SetLabels()
        {
            var main = (ITableMetadata)DataContext;
            if (main == null) return;
            // The indexed Select overload passes each period's position, which WrapAxisLabel uses
            // as the group column.
            this.devAxisMarks = main.DevPeriods.Select(WrapAxisLabel).ToList();
            XAxisDev.Values = devAxisMarks.Cast<IGraphAxisMark>().ToList<IGraphAxisMark>();

            XAxisAccident.Values = main.AccSerialDates;
            XAxisCalendar.Values = main.CalSerialDates;

            string format = main.ExpFormatString;
            XAxisAccident.FormatString = format;
            XAxisCalendar.FormatString = format;
        }

        private DevPeriodLabel WrapAxisLabel(double d, int idx)
        {
            var dpl = new DevPeriodLabel(d);
            // Gets group -1 when there is no hetero source or the period lies past its width; for
            // example, width 5 and idx 7 gives -1.
            if (heteroViewSource != null && idx < heteroViewSource.Width)
            {
                dpl.GroupNumber = (int)heteroViewSource[0, idx];
            }
            else
            {
                dpl.GroupNumber = -1;
            }

            return dpl;
        }

        private void SetYAxes()
        {
            // Starting at 1.0 keeps a half-span of at least 1.1 after padding.
            var range = 1.0;
            GraphPointCollection[] datasets = {_residuals.ByDevPeriod, _residuals.ByExpPeriod, _residuals.ByPayPeriod, _residuals.ByPredicted};
            foreach (GraphPointCollection pc in datasets)
            {
                var r = pc.GetRange(new PropertyPath("Y"));
                var localMax = Math.Max(Math.Abs(r.Max), Math.Abs(r.Min));
                if (localMax > range) range = localMax;
            }

            // The 10% pad keeps the largest point inside the chart. If the largest |Y| is 2.5, all
            // four axes run from -2.75 to 2.75. Symmetric limits keep zero centred on every chart.
            range *= 1.1;
            Y1.Maximum = Y2.Maximum = Y3.Maximum = Y4.Maximum = range;
            Y1.Minimum = Y2.Minimum = Y3.Minimum = Y4.Minimum = -range;
        }


        private void SetGraphData(GraphDataObject graphdata, GraphHelper helper, OutlierTable outliers)
        {
            if (graphdata == null) return;

            // Each mean series chooses its source by state name; any state other than "Before" or
            // "After" throws InvalidOperationException.
            helper.SetDataSource("MeanData1", ps =>
            {
                switch (ps.StateName)
                {
                    case "Before":
                        return graphdata.MeanResidPriorToHeteroDevl;
                    case "After":
                        return graphdata.MeanResidAfterHeteroDevl;
                    default:
                        throw new InvalidOperationException();
                }
            });
            helper.SetDataSource("MeanData2", ps =>
            {
                switch (ps.StateName)
                {
                    case "Before":
                        return graphdata.MeanResidPriorToHeteroExpo;
                    case "After":
                        return graphdata.MeanResidAfterHeteroExpo;
                    default:
                        throw new InvalidOperationException();
                }
            });
            helper.SetDataSource("MeanData3", ps =>
            {
                switch (ps.StateName)
                {
                    case "Before":
                        return graphdata.MeanResidPriorToHeteroCalr;
                    case "After":
                        return graphdata.MeanResidAfterHeteroCalr;
                    default:
                        throw new InvalidOperationException();
                }
            });

            SetYAxes();
        }

        private void InitHeteroRegistry(HeteroAdjGroupsTable table)
        {
            if (heteroViewSource != null)
            {
                // The handler is unhooked from the previous source so its cell events no longer
                // reach OnHeteroChanged; the weak event manager keeps the source from holding this
                // view alive.
                WeakEventManager<INotifyCellChanged, CellChangedEventArgs>.RemoveHandler((INotifyCellChanged)heteroViewSource, "CellChanged", OnHeteroChanged);
            }
            heteroViewSource = table == null ? null : Common.GridViewSource.GridViewSource.Get<double>(table, "RowData7");
            if (heteroViewSource != null)
            {
                WeakEventManager<INotifyCellChanged, CellChangedEventArgs>.AddHandler((INotifyCellChanged)heteroViewSource, "CellChanged", OnHeteroChanged);
            }
        }

        private void OnHeteroChanged(object sender, CellChangedEventArgs e)
        {
            // update the switches in devAxisMarks
            if (devAxisMarks != null && e.Column < devAxisMarks.Count)
            {
                // Columns past the label count are ignored; the new group is read again from row 0
                // of the current source.
                devAxisMarks[e.Column].GroupNumber = (int)heteroViewSource[0, e.Column];
            }
        }

        protected override string StateToTitle(string stateName)
        {
            // Any state name other than "Before" is titled "After".
            return "Before".Equals(stateName) ? "Prior to" : "After";
        }

        private void SelectHeteroButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens a non-modal window owned by the main window from the service locator, passing
            // the same ResidualGraphVM this view charts.
            new HeteroSelection
            {
                DataContext = new HeteroSelectionVM(graphdata.HeteroAdjTable, _residuals),
                Owner = ServiceLocator.Current.GetInstance<Window>("MainWindow")
            }.Show();
        }
    }
}
