using System;
using System.Windows;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    using System.Windows.Interactivity;

    /// <summary>
    /// This action opens a dialog window.
    /// </summary>
    public class OpenDialogAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// Must be a Window type with a public parameterless constructor, otherwise the cast or
        /// CreateInstance throws.
        /// </summary>
        public Type Type
        {
            get; set;
        }

        /// <summary>
        /// Opens a dialog window.
        /// </summary>
        /// <param name="parameter">
        /// The parameter is ignored.
        /// </param>
        protected override void Invoke(object parameter)
        {
            // A new window is created on every invocation.
            var window = (Window)Activator.CreateInstance(this.Type);

            window.ShowDialog();
            window.DataContext = null; // Seems to be needed to unbind window's data context as dialogs do not get unloaded (and detached) after close
        }
    }
}
