/*
 * Abstract view model behind one chart: it copies titles and the x-axis name from a series
 * provider (the Model), keeps those values current by watching the provider, and holds the series
 * view models along with which one is selected or highlighted. Derived classes must build the
 * series and work out the primary axis range; the base class calls UpdatePrimaryAxisRange whenever
 * the provider's label collection changes. Every subscription, the palette source and a final
 * unlink step go into Anchors, so whatever disposes the anchors also releases the series and
 * clears the stored references.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using CommonServiceLocator;
using Prism.Commands;
using Syncfusion.Linq;
using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel
{
    internal abstract class ChartBaseVM<TProvider> : NotifiableBase, IChartBaseVM where TProvider : class, ISeriesProvider
    {
        #region private fields

        [Import]
        private IChartConfigurationService _configurationService;

        private readonly DelegateCommand _saveSettingsCommand;

        private double _primaryAxisMax;
        private double _primaryAxisMin;
        private string _primaryAxisName;
        private string _secondaryAxisName;
        private ChartSeriesCollection _chartSeries;
        private NotifyCollection<IChartSeriesBaseVM> _series;
        private IChartSeriesBaseVM _selectedSeries;
        private IChartSeriesBaseVM _highlightedSeries;
        private TProvider _model;
        private IStyleConfigModelAdapter _styleConfig;
        private string _type;
        private List<ColorEntry> _palette;
        private string _chartTitle;
        private string _compositeTitle;
        public IGraphControlVM Graph { get; }

        #endregion private fields

        #region public functions

        /// <summary>
        /// Model is assigned before anything else reads it: the titles, the axis name,
        /// GetPaletteSource and the subscriptions below all read Model.
        /// </summary>
        protected ChartBaseVM(IGraphControlVM graph, TProvider model)
        {
            Type = "Base";
            Graph = graph;
            Model = model;
            // The short catalog name is preferred for the composite title, and the full name is
            // the fallback when the short one is null or empty. For example, short "" and full
            // "Paid Triangle" gives "Paid Triangle".
            CompositeTitle = string.IsNullOrEmpty(Model.CatalogRefShortName) ? Model.CatalogRefName : Model.CatalogRefShortName;
            ChartTitle = Model.CatalogRefName;
            PrimaryAxisName = Model.XAxisName;
            SecondaryAxisName = string.Empty;
            Palette = new List<ColorEntry>();
            ChartSeries = new ChartSeriesCollection();
            Series = new NotifyCollection<IChartSeriesBaseVM>();
            _saveSettingsCommand = new DelegateCommand(SaveSettings);
            Anchors.Add(GetPaletteSource());
            _configurationService = ServiceLocator.Current.GetInstance<IChartConfigurationService>();
            Anchors.Add(Model.LabelsSource.WhenCollectionChanged(_ => UpdatePrimaryAxisRange()));
            Anchors.Add(Model.WhenPropertyChanged(x => x.CatalogRefName, _ => UpdateChartTitles()));
            Anchors.Add(Model.WhenPropertyChanged(x => x.CatalogRefShortName, _ => UpdateChartTitles()));
            Anchors.Add(Model.WhenPropertyChanged(x => x.XAxisName, a => PrimaryAxisName = a.XAxisName));
            // Added last, so the unlink step sits after the subscriptions in Anchors.
            Anchors.Add(Disposable.Create(UnlinkFromSources));
        }

        /// <summary>
        /// Each series is disposed before the collection that holds them, and then every reference
        /// is cleared. After this runs, Series, Model, Palette and the other backed properties
        /// return null or default, and DisplaySettings can no longer be read.
        /// </summary>
        protected virtual void UnlinkFromSources()
        {
            Series.ForEach(a => a.Dispose());
            Series.Dispose();
            _series = null;
            _model = default(TProvider);
            _configurationService = null;
            _chartSeries = null;
            _selectedSeries = null;
            _highlightedSeries = null;
            _styleConfig = null;
            _palette = null;
        }

        public virtual void UpdateChartTitles()
        {
            CompositeTitle = string.IsNullOrEmpty(Model.CatalogRefShortName) ? Model.CatalogRefName : Model.CatalogRefShortName;
            ChartTitle = Model.CatalogRefName;
        }

        public abstract void CreateChartSeries();

        public abstract void UpdatePrimaryAxisRange();

        /// <summary>
        /// The callback raises a Palette change notification, so bindings re-read Palette when the
        /// palette source reports a change.
        /// </summary>
        public virtual IPaletteSource GetPaletteSource() => new PaletteSourceFixed(Model.DisplaySettings.Pallete, this, () => OnPropertyChanged(nameof(Palette)));

        /// <summary>
        /// Does nothing when no configuration service is present or it returns no settings
        /// provider; otherwise the provider is saved and then disposed by the using block.
        /// </summary>
        public virtual void SaveSettings()
        {
            using (var provider = _configurationService?.GetSettingsProvider(Model))
            {
                if (provider == null)
                {
                    return;
                }
                provider.SaveSettings(false);
            }
        }
        #endregion public functions

        #region Interface properties

        public ICommand SaveSettingsCommand => _saveSettingsCommand;
        public virtual object HelpToolTip => null;

        #endregion Interface properties

        #region public properties

        public double PrimaryAxisMin {
            get { return _primaryAxisMin; }
            set { SetProperty(ref _primaryAxisMin, value); }
        }

        public double PrimaryAxisMax {
            get { return _primaryAxisMax; }
            set { SetProperty(ref _primaryAxisMax, value); }
        }

        public string PrimaryAxisName {
            get { return _primaryAxisName; }
            set { SetProperty(ref _primaryAxisName, value); }
        }

        public string SecondaryAxisName {
            get { return _secondaryAxisName; }
            set { SetProperty(ref _secondaryAxisName, value); }
        }

        public string ChartTitle {
            get { return _chartTitle; }
            set { SetProperty(ref _chartTitle, value); }
        }

        /// <summary>
        /// The graph is told about the title only when SetProperty reports a real change, so
        /// setting the same title again raises nothing.
        /// </summary>
        public string CompositeTitle {
            get { return _compositeTitle; }
            set {
                if (SetProperty(ref _compositeTitle, value))
                {
                    Graph?.NotifyCompositeTitleChanging();
                }
            }
        }

        public ChartSeriesCollection ChartSeries {
            get { return _chartSeries; }
            set { SetProperty(ref _chartSeries, value); }
        }

        public List<ColorEntry> Palette {
            get { return _palette; }
            set { SetProperty(ref _palette, value); }
        }

        public IDisplaySettings DisplaySettings => _model.DisplaySettings;

        public NotifyCollection<IChartSeriesBaseVM> Series {
            get {
                return _series;
            }

            set {
                SetProperty(ref _series, value);
            }
        }

        /// <summary>
        /// When the value changes, every other series has IsSelected cleared, which keeps at most
        /// one selected. For example, with series A, B and C, selecting B sets A and C to false.
        /// Setting null clears all of them, because no item equals null. The cleared items do not
        /// call back here, since a series only pushes itself when it becomes true.
        /// </summary>
        public IChartSeriesBaseVM SelectedSeries {
            get {
                return _selectedSeries;
            }
            set {
                if (SetProperty(ref _selectedSeries, value))
                {
                    foreach (var item in Series.Where(a => a != _selectedSeries))
                    {
                        item.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as SelectedSeries, but for the highlight flag.
        /// </summary>
        public IChartSeriesBaseVM HighlightedSeries {
            get {
                return _highlightedSeries;
            }
            set {
                if (SetProperty(ref _highlightedSeries, value))
                {
                    foreach (var item in Series.Where(a => a != _highlightedSeries))
                    {
                        item.IsHighlighted = false;
                    }
                }
            }
        }

        public TProvider Model {
            get { return _model; }
            set { SetProperty(ref _model, value); }
        }

        public IStyleConfigModelAdapter StyleConfig {
            get {
                return _styleConfig;
            }
            set {
                SetProperty(ref _styleConfig, value);
            }
        }

        public string Type {
            get {
                return _type;
            }
            set {
                SetProperty(ref _type, value);
            }
        }

        #endregion public properties
    }
}
