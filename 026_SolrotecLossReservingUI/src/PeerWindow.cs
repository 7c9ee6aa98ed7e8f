using System.Windows;

namespace Solrotec.LossReserving.UI
{
    /// <summary>
    /// A window beside the Shell for a view of the Shell's own region (the Collection Library):
    /// the WindowRegionAdapter gives it the view and its title, shows it, and drops the view when
    /// it closes.
    /// </summary>
    public class PeerWindow : Window
    {
    }
}
