namespace Solrotec.LossReserving.UI.Controls.Navigation
{
    /// <summary>
    /// The tree of the navigation panes (data, models): the nodes of the project's navigation,
    /// whose selected item is the node the panes report.
    /// </summary>
    public class TreeView : System.Windows.Controls.TreeView
    {
    }
}
