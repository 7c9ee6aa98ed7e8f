/*
 * Prism pub-sub event whose payload is an INavigationSource.
 */
using Belnevan.Client.Common.Interfaces;
using Prism.Events;

namespace Belnevan.Client.Common.Events
{
	public class NavigationSourceChangedEvent : PubSubEvent<INavigationSource>
	{
	}
}
