using System;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// Content shown in a window of its own: it carries the title for that window, the panel that
    /// gives its natural size, a way to close its window, and is told when the window has closed.
    /// </summary>
    public class View : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(View), new PropertyMetadata(null));

        public View()
        {
            DataContextChanged += (sender, e) => OnDataContextChanged(sender, e);
            // Until a host sets its own, closing closes the window the view is shown in.
            CloseWindow = () => Window.GetWindow(this)?.Close();
        }

        /// <summary>
        /// The caption for the window that shows the view.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// The panel whose size is the view's natural size (the part a window or a printout fits
        /// to).
        /// </summary>
        public FrameworkElement SizeToContentPanel { get; set; }

        /// <summary>
        /// Closes the window the view is shown in.
        /// </summary>
        public Action CloseWindow { get; set; }

        protected virtual void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Called by the window's host after the window showing the view has closed.
        /// </summary>
        public virtual void WindowClosed(object sender, EventArgs e)
        {
        }
    }
}
