/*
 * Prism pub-sub event carrying a NavigationMode value, NewNav or Classic.
 */
using Prism.Events;

namespace Solrotec.LossReserving.UI.Common.Events
{
    public class NavigationSwitchEvent : PubSubEvent<NavigationMode>
    {
    }
}
