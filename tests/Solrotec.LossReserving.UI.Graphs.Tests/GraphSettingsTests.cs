/*
 * Tests the series-selection settings that ChartConfigurationService hands out once the Module has
 * been initialized in a MEF container. MethodGraph and BoxWhiskerGraph build mocked series
 * providers whose chart configuration stores whatever UpdateSelectedSeries receives and returns it
 * from SelectedSeries. Building a second graph from the first graph's Selection therefore shows a
 * save followed by a load. Each test registers a provider with its configuration, gets a settings
 * provider for it and loads or saves; the method test then unregisters the provider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reactive.Subjects;
using Moq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Prism.Modularity;
using Solrotec.LossReserving.UI.Graphs;
using Solrotec.LossReserving.UI.Graphs.Configs;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.MethodModel;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Xunit;

// Under Mono only the graph code that names no PresentationFramework type runs: the chart view
// models, the series providers and every adapter's Values (a NotifyCollection) don't. These tests
// run the series selection (the settings the Module registers, over real method column adapters)
// and the style import/export.

/// <summary>
/// A method with four columns (the last one the ultimate) behind a series provider, and a chart
/// configuration that keeps the selection it is given.
/// </summary>
class MethodGraph
{
    public readonly Mock<IMethodModelSeriesProvider> Provider = new Mock<IMethodModelSeriesProvider>();
    public readonly Mock<IChartConfiguration> Configuration = new Mock<IChartConfiguration>();
    /// <summary>
    /// Read by the configuration's SelectedSeries getter and replaced by each UpdateSelectedSeries,
    /// so Saved shows the last save.
    /// </summary>
    public IReadOnlyList<GraphSeriesEntry> Selection;
    public readonly ReadOnlyCollection<MethodModelAdapter> Adapters;

    public MethodGraph(IReadOnlyList<GraphSeriesEntry> selection = null)
    {
        Selection = selection;
        var method = new Mock<IMethodModel>();
        // Four columns of the Normal series type; index 3 is also made the ultimate.
        var columns = Enumerable.Range(0, 4).Select(_ => Mock.Of<ISeriesModel>(s => s.Type == SeriesType.Normal)).ToList();
        method.SetupGet(m => m.Columns).Returns(columns);
        // The ultimate column is saved under the name "Ultimate", not under its index.
        method.SetupGet(m => m.UltimateColumnIndex).Returns(3);
        method.SetupGet(m => m.CatalogRef).Returns(new CatalogItemReference(6001, "Chain ladder", "CL", DataObjectType.Method));
        Provider.SetupGet(p => p.SourceModelBase).Returns(method.Object);
        Provider.SetupGet(p => p.SourceModel).Returns(method.Object);
        Provider.SetupGet(p => p.DisplaySettings).Returns(Mock.Of<IDisplaySettings>());
        Provider.SetupGet(p => p.DataChanged).Returns(new Subject<TableUpdate>());
        // One real MethodModelAdapter for each column index 0 to 3 over the mocked provider.
        Adapters = Enumerable.Range(0, 4).Select(c => new MethodModelAdapter(Provider.Object, c)).ToList().AsReadOnly();
        Provider.Setup(p => p.GetMethodModelAdapters()).Returns(Adapters);
        // A lambda, so the getter returns the current Selection rather than the one present at
        // setup.
        Configuration.SetupGet(c => c.SelectedSeries).Returns(() => Selection);
        Configuration.Setup(c => c.UpdateSelectedSeries(It.IsAny<IEnumerable<GraphSeriesEntry>>()))
            .Callback((IEnumerable<GraphSeriesEntry> s) => Selection = s?.ToList());
    }

    /// <summary>
    /// An entry of kind "Column" naming the column by its reference text.
    /// </summary>
    public static GraphSeriesEntry Entry(string column, string chartType) =>
        new GraphSeriesEntry { ChartType = chartType, Reference = new GraphSeriesRef { Kind = "Column", Reference = column } };

    /// <summary>
    /// Each entry as "column:chart type", in saved order.
    /// </summary>
    public string[] Saved => Selection.Select(e => e.Reference.Reference + ":" + e.ChartType).ToArray();
}

/// <summary>
/// A box-whisker graph that has only its outliers series, and a chart configuration that keeps
/// the selection it is given.
/// </summary>
class BoxWhiskerGraph
{
    public readonly Mock<IBoxWhiskerModelSeriesProvider> Provider = new Mock<IBoxWhiskerModelSeriesProvider>();
    public readonly Mock<IChartConfiguration> Configuration = new Mock<IChartConfiguration>();
    public IReadOnlyList<GraphSeriesEntry> Selection;
    /// <summary>
    /// The only series the box-whisker provider returns.
    /// </summary>
    public readonly OutliersDataModelAdapter Outliers;

    public BoxWhiskerGraph(IReadOnlyList<GraphSeriesEntry> selection = null)
    {
        Selection = selection;
        Provider.SetupGet(p => p.SourceModelBase).Returns(Mock.Of<IExhibitModel>());
        Provider.SetupGet(p => p.DisplaySettings).Returns(Mock.Of<IDisplaySettings>());
        Provider.SetupGet(p => p.DataChanged).Returns(new Subject<TableUpdate>());
        Outliers = new OutliersDataModelAdapter(Provider.Object);
        Provider.Setup(p => p.GetOutliersSeries()).Returns(Outliers);
        Configuration.SetupGet(c => c.SelectedSeries).Returns(() => Selection);
        Configuration.Setup(c => c.UpdateSelectedSeries(It.IsAny<IEnumerable<GraphSeriesEntry>>()))
            .Callback((IEnumerable<GraphSeriesEntry> s) => Selection = s?.ToList());
    }
}

public class GraphSettingsTests
{
    private static IChartConfigurationService StartModule()
    {
        var container = new CompositionContainer(new TypeCatalog(typeof(Module), typeof(ChartConfigurationService)));
        // Initialize runs before the service is fetched from the same container.
        container.GetExportedValue<IModule>().Initialize();
        return container.GetExportedValue<IChartConfigurationService>();
    }

    [Fact]
    public void MethodSeriesSelectionResetsToDefaultsAndIsSavedInOrder()
    {
        var service = StartModule();
        var graph = new MethodGraph();
        // The service pairs the provider with its configuration; GetSettingsProvider looks the
        // pair up by the provider.
        service.RegisterDataSeriesProviderInstance(graph.Provider.Object, graph.Configuration.Object);

        using (var settings = service.GetSettingsProvider(graph.Provider.Object))
        {
            // The configuration has no selection yet, so there is no override.
            Assert.False(settings.HasSeriesOverride);
            settings.LoadSettings(true);
            // The defaults: every column shown as columns, in column order.
            Assert.Equal(new[] { 0, 1, 2, 3 }, graph.Adapters.Select(a => a.Order));
            Assert.All(graph.Adapters, a => Assert.Equal(ChartType.Column, a.ChartType));
            Assert.All(graph.Adapters, a => Assert.True(a.IsVisible));

            // Column 2 is drawn stacked and, with Order -1, moves ahead of the other columns.
            graph.Adapters[2].ChartType = ChartType.Stacked;
            graph.Adapters[2].Order = -1;
            // A disabled column is saved with the chart type text "Hidden".
            graph.Adapters[0].IsEnabled = false;
            settings.SaveSettings(false);
        }
        // Entries follow Order: column 2 (-1), column 0 (0), column 1 (1), then the ultimate (3).
        Assert.Equal(new[] { "2:Stacked", "0:Hidden", "1:Column", "Ultimate:Column" }, graph.Saved);

        // A graph opened later takes the saved selection.
        var reopened = new MethodGraph(graph.Selection);
        service.RegisterDataSeriesProviderInstance(reopened.Provider.Object, reopened.Configuration.Object);
        using (var settings = service.GetSettingsProvider(reopened.Provider.Object))
        {
            Assert.True(settings.HasSeriesOverride);
            settings.LoadSettings(false);
        }
        // Each column's Order becomes its position in the saved list: column 2 is first (0),
        // column 0 second (1), column 1 third (2) and the ultimate fourth (3).
        Assert.Equal(new[] { 1, 2, 0, 3 }, reopened.Adapters.Select(a => a.Order));
        Assert.Equal(ChartType.Stacked, reopened.Adapters[2].ChartType);
        // The "Hidden" entry leaves column 0 invisible.
        Assert.Equal(new[] { false, true, true, true }, reopened.Adapters.Select(a => a.IsVisible));

        // A graph that is closed has no settings any more.
        Assert.True(service.UnregisterDataSeriesProviderInstance(graph.Provider.Object));
        // A second unregister returns false because the provider is already gone.
        Assert.False(service.UnregisterDataSeriesProviderInstance(graph.Provider.Object));
        Assert.Null(service.GetSettingsProvider(graph.Provider.Object));
    }

    /// <summary>
    /// Each case names only column 1: "Hidden" disables it and keeps Line, "LineForce" gives Line
    /// with ForceInclude, "Stacked" gives Stacked, and null leaves it enabled as Line.
    /// </summary>
    [Theory]
    [InlineData("Hidden", false, ChartType.Line, false)]
    [InlineData("LineForce", true, ChartType.Line, true)]
    [InlineData("Stacked", true, ChartType.Stacked, false)]
    [InlineData(null, true, ChartType.Line, false)]
    public void StoredChartTypeTextSetsTheSeries(string text, bool enabled, ChartType type, bool forced)
    {
        var service = StartModule();
        var graph = new MethodGraph(new[] { MethodGraph.Entry("1", text) });
        service.RegisterDataSeriesProviderInstance(graph.Provider.Object, graph.Configuration.Object);

        using (var settings = service.GetSettingsProvider(graph.Provider.Object))
            settings.LoadSettings(false);

        var adapter = graph.Adapters[1];
        Assert.Equal(enabled, adapter.IsEnabled);
        Assert.Equal(type, adapter.ChartType);
        Assert.Equal(forced, adapter.ForceInclude);
        // Column 1 is the only named entry, so its Order is 0.
        Assert.Equal(0, adapter.Order);
        // A column the selection doesn't name is hidden, ordered before the named ones.
        Assert.False(graph.Adapters[0].IsVisible);
        Assert.Equal(-1, graph.Adapters[0].Order);
    }

    [Fact]
    public void BoxWhiskerOutliersSettingsAreFoundAgainAfterSaving()
    {
        var service = StartModule();
        var saved = new BoxWhiskerGraph();
        service.RegisterDataSeriesProviderInstance(saved.Provider.Object, saved.Configuration.Object);
        // Changed before any load; the save writes these values.
        saved.Outliers.IsEnabled = false;
        saved.Outliers.Order = 3;
        using (var settings = service.GetSettingsProvider(saved.Provider.Object))
            settings.SaveSettings(false);

        var reopened = new BoxWhiskerGraph(saved.Selection);
        service.RegisterDataSeriesProviderInstance(reopened.Provider.Object, reopened.Configuration.Object);
        using (var settings = service.GetSettingsProvider(reopened.Provider.Object))
            settings.LoadSettings(false);

        Assert.False(reopened.Outliers.IsEnabled);
        // Order comes back as 0, the series' position in the saved list, not the 3 it had before
        // saving.
        Assert.Equal(0, reopened.Outliers.Order);
    }

    [Fact]
    public void AProviderTypeWithoutACreatorIsRefusedWithItsMessage()
    {
        // No creator exists for a bare ISeriesProvider over a mocked table model.
        var error = Assert.Throws<InvalidOperationException>(() =>
            SeriesProviderFactory.Create<ISeriesProvider>(Mock.Of<ITableModel>(), Mock.Of<IChartConfiguration>(), null));
        Assert.StartsWith("IChartSettingsProvider of type", error.Message);
    }
}
