/*
 * Tears down a WPF logical tree depth-first. It clears each FrameworkElement's DataContext and
 * disposes every IDisposable child whose type, or a base type, is not registered as exempt.
 * Exemption answers are cached per type in one static dictionary. Each error is logged and
 * skipped, so one failing child does not stop its siblings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.Common.Helpers
{
    public static class DisposeHelper
    {
        /// <summary>
        /// Holds explicitly registered types as true, plus cached answers for types resolved
        /// through their base types.
        /// </summary>
        private static Dictionary<Type, bool> exempt = new Dictionary<Type, bool>();

        public static void RegisterExemption<T>() where T : IDisposable
        {
            exempt[typeof(T)] = true;
        }

        /// <summary>
        /// Walks up BaseType until it finds a cached or registered type or reaches object, then
        /// stores the answer for each type on the way. For example, if ControlA is registered and
        /// ControlB derives from it, the first ControlB lookup returns true and caches it.
        /// </summary>
        private static bool IsExempt(Type type)
        {
            // Object ends the recursion and is never exempt.
            if (type == typeof(object))
            {
                return false;
            }

            bool isExempt;
            if (!exempt.TryGetValue(type, out isExempt))
            {
                exempt[type] = isExempt = IsExempt(type.BaseType);
            }
            return isExempt;
        }

        public static void DisposeAllChildren(this DependencyObject o)
        {
            FrameworkElement element = o as FrameworkElement;
            if (element != null)
            {
                try
                {
                    // Clears the element's own DataContext before any child is visited; a failure
                    // here is logged and the walk continues.
                    element.DataContext = null;
                }
                catch (Exception ex)
                {
                    ErrorHandler.Log("Error clearing data context", ex, "DisposeAllChildren");
                }
            }

            // Copies the children first, so disposing or changing them inside the loop does not
            // alter the sequence being iterated.
            List<object> children = LogicalTreeHelper.GetChildren(o).Cast<object>().ToList();
            foreach (object child in children)
            {
                try
                {
                    DependencyObject childObject = child as DependencyObject;
                    if (childObject != null)
                    {
                        // Grandchildren are handled before their parent is disposed, which gives
                        // post-order teardown.
                        DisposeAllChildren(childObject);
                    }

                    IDisposable disposable = child as IDisposable;
                    if (disposable != null && !IsExempt(child.GetType()))
                    {
                        disposable.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.Log("Error disposing nested objects", ex, "DisposeAllChildren");
                }
            }
        }
    }
}
