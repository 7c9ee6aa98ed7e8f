using System.Collections.Generic;
using System.Windows;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.Infrastructure
{
    /// <summary>
    /// Styles for navigation items, keyed by the name of the node an item shows
    /// (set on a navigation control with NavigationManager.StyleMap).
    /// </summary>
    public class StyleMap : Dictionary<string, Style>
    {
        /// <summary>
        /// The style for the node's name, or null when the map has none.
        /// </summary>
        public Style GetStyle(Node node)
        {
            Style style;
            if (node == null || node.Name == null || !TryGetValue(node.Name, out style))
                return null;
            return style;
        }
    }
}
