// Stand-in for Syncfusion's routed event arguments (Syncfusion.Windows.ComponentModel, not
// served).
using System.Windows;

namespace Syncfusion.Windows.ComponentModel
{
    public class SyncfusionRoutedEventArgs : RoutedEventArgs
    {
        public SyncfusionRoutedEventArgs()
        {
        }

        public SyncfusionRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    /// <summary>Arguments of an event whose handler may stop the action it announces.</summary>
    public class SyncfusionCancelRoutedEventArgs : SyncfusionRoutedEventArgs
    {
        public SyncfusionCancelRoutedEventArgs()
        {
        }

        public SyncfusionCancelRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public bool Cancel { get; set; }
    }
}
