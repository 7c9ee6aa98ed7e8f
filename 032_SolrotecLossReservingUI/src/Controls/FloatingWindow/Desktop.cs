/*
 * Keeps floating windows in a canvas layer above the content and tracks which one is active. Add
 * wraps plain content in a FloatingWindow, places it by cascade, hooks its Activated and Closed
 * events and puts it in both Windows and the template's layer. A window that activates itself
 * comes back through Window_Activated, which raises it and makes it ActiveWindow. A closed one
 * comes back through Window_Closed, which unhooks and removes it. Windows added before the
 * template is applied reach the canvas in OnApplyTemplate.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.Controls.FloatingWindow
{
    /// <summary>
    /// The main window's working area: its content (the panes) with floating windows above it.
    /// Adding a window shows it on top and makes it the active one (adding one already shown
    /// brings it to the top); content that is not a floating window is put in one. At most one
    /// window is active; closing a window removes it.
    /// </summary>
    [TemplatePart(Name = "PART_WindowLayer", Type = typeof(Canvas))]
    public class Desktop : ContentControl, IFloatingWindowHost
    {
        /// <summary>
        /// Offset in both directions between cascaded windows. A new window goes at Cascade times
        /// (windows shown modulo 10), so with 3 shown it opens at (72, 72), and the eleventh starts
        /// again at (0, 0).
        /// </summary>
        private const double Cascade = 24;

        private Canvas _windowLayer;
        private IFloatingWindow _activeWindow;

        static Desktop()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Desktop), new FrameworkPropertyMetadata(typeof(Desktop)));
        }

        /// <summary>
        /// The windows shown, bottom first.
        /// </summary>
        public ObservableCollection<FloatingWindow> Windows { get; } = new ObservableCollection<FloatingWindow>();

        public IFloatingWindow ActiveWindow
        {
            get { return _activeWindow; }
            private set
            {
                if (ReferenceEquals(_activeWindow, value))
                {
                    return;
                }
                // _activeWindow is assigned before IsActive is set. When value.IsActive = true
                // raises Activated, Window_Activated sets ActiveWindow again, and the
                // ReferenceEquals check returns at once.
                var old = _activeWindow;
                _activeWindow = value;
                if (old != null)
                {
                    old.IsActive = false;
                }
                if (value != null)
                {
                    value.IsActive = true;
                }
                ActiveWindowChanged?.Invoke(this, new ValueChanged<IFloatingWindow>(old, value));
            }
        }

        public event EventHandler<ValueChanged<IFloatingWindow>> ActiveWindowChanged;

        public void Add(object window)
        {
            var floating = window as FloatingWindow ?? new FloatingWindow { Content = window, Title = TitleOf(window) };
            if (!Windows.Contains(floating))
            {
                Canvas.SetLeft(floating, Cascade * (Windows.Count % 10));
                Canvas.SetTop(floating, Cascade * (Windows.Count % 10));
                floating.Activated += Window_Activated;
                floating.Closed += Window_Closed;
                Windows.Add(floating);
                _windowLayer?.Children.Add(floating);
            }
            BringToTop(floating);
            ActiveWindow = floating;
        }

        /// <summary>
        /// Closes every window shown.
        /// </summary>
        public void CloseAllWindows()
        {
            // Copied first, since each Close raises Closed and Window_Closed removes the window
            // from Windows during the loop.
            foreach (var window in Windows.ToList())
            {
                window.Close();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The windows leave the old layer before going into the new one, because a WPF element
            // can have only one parent panel.
            _windowLayer?.Children.Clear();
            _windowLayer = GetTemplateChild("PART_WindowLayer") as Canvas;
            if (_windowLayer != null)
            {
                foreach (var window in Windows)
                {
                    _windowLayer.Children.Add(window);
                }
            }
        }

        private void BringToTop(FloatingWindow window)
        {
            // Z-indexes are renumbered from 0 in collection order with the given window last: for
            // A, B, C with A brought up, B gets 0, C gets 1 and A gets 2.
            int index = 0;
            foreach (var other in Windows.Where(w => !ReferenceEquals(w, window)))
            {
                Panel.SetZIndex(other, index++);
            }
            Panel.SetZIndex(window, index);
        }

        private static string TitleOf(object content)
        {
            return (content as View)?.Title ?? (content as ISupportTitle)?.Title;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            var window = (FloatingWindow)sender;
            BringToTop(window);
            ActiveWindow = window;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            var window = (FloatingWindow)sender;
            window.Activated -= Window_Activated;
            window.Closed -= Window_Closed;
            Windows.Remove(window);
            _windowLayer?.Children.Remove(window);
            if (ReferenceEquals(ActiveWindow, window))
            {
                // The last window in the collection becomes active, or none when no window is
                // left.
                ActiveWindow = Windows.LastOrDefault();
            }
        }
    }
}
