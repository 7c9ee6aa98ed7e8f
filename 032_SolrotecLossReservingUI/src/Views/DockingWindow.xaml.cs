/*
 * A WPF window that hosts a single piece of user content, takes its title from that content and
 * reports its drags to a composite manager. SetUserContent applies an attached InitialSize, sets
 * Content and rebinds Title to the content's ISupportTitle members, or to its DataContext's;
 * otherwise Title stays bound to DataTitle. The window-procedure hook follows the native move/size
 * loop and forwards moves and drops to CompositeManager, but only while one is set. On first
 * activation the window is pulled back inside the work area, and on closing it drops its content
 * and title binding.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Composition;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel;
using CommonServiceLocator;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Views
{
    public partial class DockingWindow : AriusWindowBase, IDockingWindow
    {
        // Using a DependencyProperty as the backing store for CompositeManager.    This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CollectionManagerProperty =
            DependencyProperty.Register("CompositeManager", typeof (ICompositeManager), typeof (DockingWindow), new
            PropertyMetadata(null));

        /// <summary>
        /// The constructor binds Title to this property, so setting DataTitle changes the caption
        /// until SetUserContent or OnClosing replaces that binding.
        /// </summary>
        public static readonly DependencyProperty DataTitleProperty = DependencyProperty.Register(
            "DataTitle", typeof(string), typeof(DockingWindow),
            new PropertyMetadata(null));

        /// <summary>
        /// The default is an empty 0x0 Size, which SetInitialSize ignores because it needs both
        /// dimensions to be positive.
        /// </summary>
        public static readonly DependencyProperty InitialSizeProperty = DependencyProperty.RegisterAttached(
            "InitialSize", typeof(Size), typeof(DockingWindow), new PropertyMetadata(new Size()));

        private const int WM_ENTERSIZEMOVE = 0x0231;
        private const int WM_EXITSIZEMOVE = 0x0232;
        private const int WM_MOVING = 0x0216;

        /// <summary>
        /// Limits the work-area correction in OnActivated to the first activation only.
        /// </summary>
        private bool _firstActivation = true;
        private UIElement zoomPanel;
        /// <summary>
        /// True only between WM_ENTERSIZEMOVE and WM_EXITSIZEMOVE, so a WM_MOVING outside the modal
        /// move loop is not forwarded.
        /// </summary>
        private bool _isMoving;

        public ICompositeManager CompositeManager
        {
            get { return (ICompositeManager)GetValue(CollectionManagerProperty); }
            set { SetValue(CollectionManagerProperty, value); }
        }

        public static void SetInitialSize(DependencyObject element, Size value)
        {
            element.SetValue(InitialSizeProperty, value);
        }
        public static Size GetInitialSize(DependencyObject element)
        {
            return (Size)element.GetValue(InitialSizeProperty);
        }

        public string DataTitle
        {
            get => (string)GetValue(DataTitleProperty);
            set => SetValue(DataTitleProperty, value);
        }

        public DockingWindow()
        {
            InitializeComponent();

            SetBinding(TitleProperty,
                new System.Windows.Data.Binding
                {
                    Source = this,
                    Path = new PropertyPath("DataTitle")
                });
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Template != null)
            {
                // The panel is shown only when Content implements ISupportsZoom; OnPropertyChanged
                // keeps this in step when Content changes after the template is applied.
                zoomPanel = Template.FindName("ZoomPanel", this) as UIElement;
                if (zoomPanel != null)
                {
                    zoomPanel.Visibility = Content is ISupportsZoom ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (!_firstActivation)
            {
                return;
            }

            _firstActivation = false;
            // Example with a work area spanning 0 to 1920: a window 2000 wide at Left 100 is
            // clamped to Width 1920, keeps sizing its height to content, and moves to Left 0.
            if (Left + ActualWidth > SystemParameters.WorkArea.Right)
            {
                double width = ActualWidth;
                if (width > SystemParameters.WorkArea.Width)
                {
                    this.SizeToContent = SizeToContent.Height;
                    Width = width = SystemParameters.WorkArea.Width;
                }
                Left = SystemParameters.WorkArea.Right - width;
            }

            if (Top + ActualHeight > SystemParameters.WorkArea.Bottom)
            {
                double height = ActualHeight;
                if (height > SystemParameters.WorkArea.Height)
                {
                    // If the width was already clamped, SizeToContent is Height here and becomes
                    // Manual because both sides are now fixed; otherwise only the width keeps
                    // following the content.
                    this.SizeToContent = this.SizeToContent == SizeToContent.Height ? SizeToContent.Manual : SizeToContent.Width;
                    Height = height = SystemParameters.WorkArea.Height;
                }
                Top = SystemParameters.WorkArea.Bottom - height;
            }
        }

        protected override IntPtr WndProcHook(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            // Without a manager no message is tracked and _isMoving is not updated; handled is
            // never set, so every message still gets default processing.
            if (CompositeManager == null)
            {
                return IntPtr.Zero;
            }

            switch (msg)
            {
                case WM_ENTERSIZEMOVE:
                    _isMoving = true;
                    break;
                case WM_EXITSIZEMOVE:
                    _isMoving = false;
                    // WM_EXITSIZEMOVE ends resizes as well as moves, so a drop is also reported
                    // after the user resizes the window.
                    NotifyWindowDrop();
                    break;
                case WM_MOVING:
                    if (_isMoving)
                    {
                        NotifyWindowMove();
                    }
                    break;
            }

            return IntPtr.Zero;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (zoomPanel != null && e.Property == ContentControl.ContentProperty)
            {
                zoomPanel.Visibility = e.NewValue is ISupportsZoom ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            return base.ArrangeOverride(arrangeBounds);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return base.MeasureOverride(availableSize);
        }

        public Token Token
        {
            get;
            set;
        }

        private void NotifyWindowDrop()
        {
            // Reads the property once and does nothing when no manager is set.
            var composite = CompositeManager;
            if (composite == null)
            {
                return;
            }

            composite.NotifyWindowDrop(this);
        }

        private void NotifyWindowMove()
        {
            var composite = CompositeManager;
            if (composite == null)
            {
                return;
            }

            composite.NotifyWindowMoved(this);
        }

        public bool ContainsGraph()
        {
            return false;
        }

        bool TryBindTitle(object content)
        {
            var supportsTitle = content as ISupportTitle;
            if (supportsTitle != null)
            {
                // The converter receives SegmentName, ObjectType and CompositeTitle in this order
                // of the added bindings.
                MultiBinding multibinding = new MultiBinding { Converter = new BreadcrumbConverter() };
                multibinding.Bindings.Add(new Binding
                {
                    Source = supportsTitle,
                    Path = new PropertyPath("SegmentName")
                });
                multibinding.Bindings.Add(new Binding
                {
                    Source = supportsTitle,
                    Path = new PropertyPath("ObjectType")
                });
                multibinding.Bindings.Add(new Binding
                {
                    Source = supportsTitle,
                    Path = new PropertyPath("CompositeTitle")
                });

                // Replaces the constructor's binding to DataTitle.
                SetBinding(TitleProperty, multibinding);
                return true;
            }
            return false;
        }

        void SetInitialSize(FrameworkElement content)
        {
            if (content != null)
            {
                var size = GetInitialSize(content);
                // Manual sizing is set first because otherwise SizeToContent would take precedence
                // over the Width and Height assigned below.
                if (size.Height > 0.0 && size.Width > 0.0)
                {
                    this.SizeToContent = SizeToContent.Manual;
                    Width = size.Width;
                    Height = size.Height;
                }
            }
        }

        public void SetUserContent(object content)
        {
            // The size is read from the attached InitialSize on the content; non-FrameworkElement
            // content yields null and leaves the size unchanged.
            SetInitialSize(content as FrameworkElement);
            Content = content;
            if (TryBindTitle(content))
            {
                return;
            }

            // Falls back to the view model behind the element; if neither the content nor its
            // DataContext implements ISupportTitle, Title stays bound to DataTitle.
            var element = content as FrameworkElement;
            if (element != null)
            {
                TryBindTitle(element.DataContext);
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The base handler may cancel the close; the teardown below runs only when the window
            // will really close.
            base.OnClosing(e);
            if (e.Cancel)
            {
                return;
            }

            // Detaches the content and removes whichever title binding is active, so the window no
            // longer refers to the content or its DataContext.
            Content = null;
            BindingOperations.ClearBinding(this, TitleProperty);
        }

        /// <summary>
        /// The explicit interface members forward to the Window's own Owner, Show and Close.
        /// </summary>
        System.Windows.Window IDockingWindow.Owner
        {
            get { return Owner; }
            set { Owner = value; }
        }

        void IDockingWindow.Show()
        {
            Show();
        }

        void IDockingWindow.Close()
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Resolves ProjectController through the service locator; the null-conditional call
            // skips the notification when no instance is returned.
            var vm = ServiceLocator.Current.GetInstance<ProjectController>();
            vm?.NotifyWindowClosed(this);
        }
    }
}
