/*
 * A movable panel on the desktop's canvas that carries its own active and closed state. IsActive
 * is the single switch: its change callback raises Activated or Deactivated, and a click anywhere
 * in the window sets it true. Close marks the window closed, records the result, clears IsActive
 * and raises Closed, after which the host removes it. Dragging the title bar thumb moves the
 * window by changing its Canvas.Left and Canvas.Top.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.Controls.FloatingWindow
{
    /// <summary>
    /// A window inside the main window's desktop: a title bar (drag it to move the window, its
    /// button closes it) above the content. Clicking it activates it.
    /// </summary>
    [TemplatePart(Name = "PART_TitleBar", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(ButtonBase))]
    public class FloatingWindow : ContentControl, IFloatingWindow
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(FloatingWindow), new PropertyMetadata(null));

        /// <summary>
        /// The change callback runs only when the value actually changes, so setting IsActive to
        /// true on an active window raises no Activated.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(FloatingWindow), new PropertyMetadata(false, OnIsActiveChanged));

        private Thumb _titleBar;
        private ButtonBase _closeButton;

        static FloatingWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FloatingWindow), new FrameworkPropertyMetadata(typeof(FloatingWindow)));
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// The result the window was closed with (null when closed without one).
        /// </summary>
        public bool? DialogResult { get; private set; }

        /// <summary>
        /// Whether the window has been closed.
        /// </summary>
        public bool IsClosed { get; private set; }

        public event EventHandler Activated;

        public event EventHandler Deactivated;

        public event EventHandler Closed;

        /// <summary>
        /// Closes the window with a result and tells the Closed listeners (the desktop removes it).
        /// </summary>
        public void Close(bool? dialogResult = null)
        {
            // Repeated calls do nothing, so Closed is raised at most once and the first result
            // stays.
            if (IsClosed)
            {
                return;
            }
            IsClosed = true;
            DialogResult = dialogResult;
            // Cleared before Closed is raised, so listeners get Deactivated first and the window
            // is already inactive when it is removed.
            IsActive = false;
            Closed?.Invoke(this, EventArgs.Empty);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Handlers on the parts of a previous template are removed before the new parts are
            // looked up, so a reapplied template leaves no stale subscriptions.
            if (_titleBar != null)
            {
                _titleBar.DragDelta -= TitleBar_DragDelta;
            }
            if (_closeButton != null)
            {
                _closeButton.Click -= CloseButton_Click;
            }
            _titleBar = GetTemplateChild("PART_TitleBar") as Thumb;
            _closeButton = GetTemplateChild("PART_CloseButton") as ButtonBase;
            if (_titleBar != null)
            {
                _titleBar.DragDelta += TitleBar_DragDelta;
            }
            if (_closeButton != null)
            {
                _closeButton.Click += CloseButton_Click;
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // The preview (tunnelling) event arrives before any child handles the press, so a
            // click on a child control still activates the window.
            IsActive = true;
        }

        private void TitleBar_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Canvas.GetLeft is NaN for a window never placed, so it counts as 0: a drag of 15 to
            // the right then puts the window at 15.
            Canvas.SetLeft(this, Position(Canvas.GetLeft(this)) + e.HorizontalChange);
            Canvas.SetTop(this, Position(Canvas.GetTop(this)) + e.VerticalChange);
        }

        private static double Position(double value)
        {
            return double.IsNaN(value) ? 0 : value;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (FloatingWindow)d;
            if ((bool)e.NewValue)
            {
                window.Activated?.Invoke(window, EventArgs.Empty);
            }
            else
            {
                window.Deactivated?.Invoke(window, EventArgs.Empty);
            }
        }
    }
}
