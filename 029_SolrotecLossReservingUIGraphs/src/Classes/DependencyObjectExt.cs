/*
 * Depth-first search of the WPF visual tree that returns the first descendant of type T, or null
 * when none exists or the start object is null.
 */
using System.Windows;
using System.Windows.Media;

namespace Solrotec.LossReserving.UI.Graphs.Classes
{
  internal static class DependencyObjectExt
  {
    public static T GetChildOfType<T>(this DependencyObject depObj)
      where T : DependencyObject
    {
      if (depObj == null) return null;

      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
      {
        var child = VisualTreeHelper.GetChild(depObj, i);

        // A non-matching child's whole subtree is searched before its next sibling, so a deeper
        // match under an earlier child wins over a later direct child.
        var result = (child as T) ?? GetChildOfType<T>(child);
        if (result != null) return result;
      }
      return null;
    }
  }
}
