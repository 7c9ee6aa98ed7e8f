/*
 * Builds the print level control and, each time it is unloaded, queues disposal of all its
 * children on its dispatcher at background priority.
 */
using System.Windows;
using Solrotec.LossReserving.UI.Common.Helpers;

namespace Solrotec.LossReserving.UI.Views.Printing.UserControls
{
    /// <summary>
    /// Interaction logic for PagePrintLevelControl.xaml
    /// </summary>
    public partial class PagePrintLevelControl
    {
        public PagePrintLevelControl()
        {
            InitializeComponent();
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Background priority lets pending higher-priority dispatcher work finish before the
            // children are disposed.
            Dispatcher.InvokeAsync(() =>
            {
                DisposeHelper.DisposeAllChildren(this);
            }, System.Windows.Threading.DispatcherPriority.Background);
        }
    }
}
