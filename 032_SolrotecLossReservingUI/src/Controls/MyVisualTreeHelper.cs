using System.Windows;
using System.Windows.Media;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// Finds elements above or below an element: up the visual tree (the logical tree where an
    /// element has no visual parent, e.g. inside a popup or for content elements) and down the
    /// visual tree.
    /// </summary>
    public static class MyVisualTreeHelper
    {
        /// <summary>
        /// The nearest element of type T above the given one, not counting the element itself;
        /// null when there is none or the start is null.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            for (var parent = GetParent(element); parent != null; parent = GetParent(parent))
            {
                if (parent is T found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The first element of type T below the given one, depth first in visual child order;
        /// null when there is none.
        /// </summary>
        public static T FindDescendant<T>(DependencyObject element) where T : DependencyObject
        {
            if (!(element is Visual) && !(element is System.Windows.Media.Media3D.Visual3D))
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T found)
                {
                    return found;
                }
                found = FindDescendant<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element == null)
            {
                return null;
            }
            DependencyObject parent = null;
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                parent = VisualTreeHelper.GetParent(element);
            }
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
