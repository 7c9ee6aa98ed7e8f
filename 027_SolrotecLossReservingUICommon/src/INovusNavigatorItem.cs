/*
 * Navigator item exposing a name, a Node and a style chosen per container.
 */
using System.Windows;

namespace Solrotec.LossReserving.UI.Common
{
    public interface INovusNavigatorItem {
        string Name { get; }
        Node Node { get; }
        Style GetStyle(DependencyObject container);
    }
}
