/*
 * Tests StyleConfigModelAdapter: exporting and importing a style between two adapters, saving it
 * into its model, rejecting unreadable input, and copying an entry. Style builds an adapter over a
 * model whose ChartBackground text is where a saved style is kept and read from.
 */
using Solrotec.LossReserving.UI.Graphs.Configs.Styles;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Xunit;

public class GraphStyleTests
{
    private static StyleConfigModelAdapter Style(int id, string name, string json = "") =>
        new StyleConfigModelAdapter(new StyleConfigModel { Id = id, Name = name, ChartBackground = json });

    [Fact]
    public void AnImportedStyleTakesTheStyleButKeepsItsNameAndIsSavedInItsModel()
    {
        var exported = Style(5, "Print");
        exported.Entry.ChartHeader = "Paid";
        exported.LegendPosRight = true;
        exported.YAxisMinStringValue = "0.5";
        var target = Style(7, "Screen");

        // The import takes the header, the legend position and the axis minimum "0.5" (read as
        // 0.5), but keeps the target's own Id and Name.
        Assert.True(target.Import(exported.Export()));
        Assert.Equal(new object[] { 7, "Screen", "Paid", 0.5 },
            new object[] { target.Entry.Id, target.Entry.Name, target.Entry.ChartHeader, target.YAxisMinValue });
        Assert.True(target.LegendPosRight);
        // Setting the legend to the right clears the bottom position.
        Assert.False(target.LegendPosBottom);

        target.Save();
        // A new adapter built from the saved ChartBackground text shows that Save wrote the
        // imported values there.
        var reloaded = Style(7, "Screen", target.SourceModel.ChartBackground);
        Assert.True(reloaded.LegendPosRight);
        // A set minimum leaves YAxisMinAuto off after the reload.
        Assert.False(reloaded.YAxisMinAuto);
        Assert.Equal("Paid", reloaded.Entry.ChartHeader);
    }

    [Theory]
    [InlineData("not a style")]
    [InlineData("1,5")]
    public void UnreadableInputLeavesTheStyleAsItWas(string text)
    {
        var style = Style(7, "Screen");
        style.YAxisMinStringValue = "2";

        // A failed import returns false, and the same text set as the axis minimum leaves the
        // previous value 2.
        Assert.False(style.Import(text));
        style.YAxisMinStringValue = text;

        Assert.Equal(2, style.YAxisMinValue);
        // The default legend position, bottom, is unchanged.
        Assert.True(style.LegendPosBottom);
    }

    [Fact]
    public void ACopiedStyleHasAYAxisFontOfItsOwn()
    {
        var source = Style(5, "Print");
        var copy = Style(7, "Screen");
        copy.Entry.CopyFrom(source.Entry, true);

        // The copy's YAxisStyle font is an object of its own, so this change leaves the source at
        // 12.
        copy.Entry.YAxisStyle.FontStyle.Size = 20;

        Assert.Equal(12, source.Entry.YAxisStyle.FontStyle.Size);
    }
}
