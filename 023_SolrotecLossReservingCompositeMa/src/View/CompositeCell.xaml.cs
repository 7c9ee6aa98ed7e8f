/*
 * Hosts one view control in ContentHolder and shows a placeholder panel while the cell is empty.
 * Hosted content is shrunk by a layout transform unless scaling is turned off, and the background
 * and edge markers highlight while something is dragged over the cell. SetView disposes the
 * previous view's data context and starts a wait cursor that lasts until the new control raises
 * Loaded. ClearView and Dispose tear content down through the same DisposeContent path. A counter
 * shared by BeginWaitCursor and EndWaitCursor keeps the override cursor on while any load is
 * pending. After disposal, views that arrive late are disposed instead of shown.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.CompositeManager.View
{
    public partial class CompositeCell : UserControl, IDisposable
    {
        /// <summary>
        /// While _isScaled is true, hosted content is drawn at 60% of its size.
        /// </summary>
        private double _scale = 0.6;
        private bool _readOnly;
        private bool _isScaled;
        /// <summary>
        /// Counts the content controls still waiting for Loaded: the wait cursor is set when it
        /// goes from 0 to 1 and cleared when it returns to 0.
        /// </summary>
        private int _waitCursorCount;

        private static readonly SolidColorBrush highlightBrush = Brushes.WhiteSmoke;
        private static readonly SolidColorBrush standardBrush = new SolidColorBrush(Color.FromRgb(173, 187, 210));

        public CompositeCell()
        {
            InitializeComponent();

            _isScaled = true;
            // ScaleView later changes this ScaleTransform in place; if it were replaced by another
            // transform type, Scale and IsScaled would stop having any effect.
            ContentHolder.LayoutTransform = new ScaleTransform(_scale, _scale);
            ShowHighLights(false);
            ClearView();
        }

        public double Scale
    {
            get { return _scale; }
      set
      {
            if (DoubleUtils.AboutEqual(_scale, value))
          return;

            _scale = value;
            ScaleView();
        }
      }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; }
        }

        private void ScaleView()
        {
            // When scaling is off, as for a zoomed cell, content is drawn at full size.
            var scale = _isScaled ? _scale : 1;
            var transform = ContentHolder.LayoutTransform as ScaleTransform;
            if (transform != null)
            {
                transform.ScaleX = scale;
                transform.ScaleY = scale;
            }
        }

    private Control StripDecorators(Decorator element)
    {      
      // Walks down nested decorators to the first child that is not a Decorator. The result is
      // null when that child is not a Control, as with the Canvas placeholder that ClearView
      // installs, so an empty cell has no previous view to dispose.
      while (element.Child is Decorator)
        element = (Decorator)element.Child;
      return element.Child as Control;
    }

        private void BeginWaitCursor(Control control)
        {
            // A hidden cell neither counts the load nor subscribes to Loaded.
            if (!IsVisible)
                return;

      int count = Interlocked.Increment(ref _waitCursorCount);

      // Take(1) ends the subscription after the first Loaded, so each BeginWaitCursor is matched
      // by exactly one EndWaitCursor from this path.
      Observable.FromEventPattern<RoutedEventArgs>(control, "Loaded")
                .Take(1)
                .Subscribe(c => EndWaitCursor(c.Sender as Control));

            if (count == 1)
                Mouse.OverrideCursor = Cursors.Wait;
        }

    private void EndWaitCursor(Control ctrl)
    {
      // ClearView calls this even when nothing is pending, which can push the counter below zero.
      // For example, 0 becomes -1, the loop brings it back to 0, and the cursor is cleared. Any
      // positive result leaves the cursor on for the other pending loads.
      int count = Interlocked.Decrement(ref _waitCursorCount);
      if (count > 0)
        return;

      while (count < 0)
      {
        Interlocked.Increment(ref _waitCursorCount);
        count++;
      }

      Mouse.OverrideCursor = null;
    }

        public void SetView(Control content)
        {
            // Passing null behaves like ClearView(true), so the current view's data context is
            // disposed.
            if (content == null)
            {
                ClearView(true);
        return;
      }

            // On some occasion the screen seems to unload everything and disposes of the cells, the InitializeCell
            // task that loads the view will still be in the async/await call to create the control and will
            // complete and return anyway, resulting in the view from the composite manager not going away when the
            // Reserve Pro screens are torn down (which kind of defeats the purpose of the composite manager)
            // Ran into this when running a workflow that created a model in the middle of the job
            if (disposedValue)
            {
                DisposeContent(content);
                return;
            }

            var previous = StripDecorators(ContentHolder);
            // Content replaced before it loaded never raises Loaded, so its pending wait ends here.
            if (previous != null && !previous.IsLoaded)
                EndWaitCursor(previous);
            DisposeContent(previous);


      // The Loaded subscription is made before the control is placed in the tree, so its Loaded
      // event cannot be missed.
      BeginWaitCursor(content);

      HasView = true;
      ContentHolder.Child = content;
      // A title source on the data context takes precedence over one on the control itself.
      SetTitle(content.DataContext as ISupportTitle ?? content as ISupportTitle);
      ContentPanel.Visibility = Visibility.Visible;
      PlaceholderPanel.Visibility = Visibility.Hidden;
    }

        private void SetTitle(ISupportTitle vm)
    {
      
            // Model references get fixed text and lose any earlier binding; every other token
            // binds the title to ObjectType and CompositeTitle, joined by JoinStringConverter.
            if (Token is ViewReference reference)
            {
                BindingOperations.ClearBinding(TitleBlock, TextBlock.TextProperty);
                TitleBlock.Text = "Models > " + (reference.Name);
            }
            else {
                BindingOperations.SetBinding(TitleBlock, TextBlock.TextProperty,
                    new MultiBinding
                    {
                        Bindings =
                    {
                        new Binding("ObjectType") {Source = vm},
                        new Binding("CompositeTitle") {Source = vm}
                    },
                        Converter = new JoinStringConverter()
                    }
                );
            }
    }

    private void DisposeContent(Control view)
    {
      if (view != null)
      {
        // The data context is detached from the view before the view model is notified and
        // disposed, so the view no longer binds to an object that is being torn down.
        var vm = view.DataContext;
        view.DataContext = null;      

                (vm as IViewModel)?.NotifyViewClosed();

        var disposableDataContext = vm as IDisposable;      
        DisposeHelper.DisposeAndClear(ref disposableDataContext);
      }
    }

    public void ClearView(bool clearDataContext = false)
    {
      // Ends one wait unit; the negative-count correction in EndWaitCursor covers a cell that had
      // no pending load.
      EndWaitCursor(this);
      // Without the flag, the old view is dropped but its view model is neither notified nor
      // disposed.
      if (clearDataContext)
        DisposeContent(StripDecorators(ContentHolder));
      HasView = false;

      // The Canvas placeholder is not a Control, which lets StripDecorators report an empty cell.
      ContentHolder.Child = new Canvas() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
      ContentPanel.Visibility = Visibility.Hidden;
      PlaceholderPanel.Visibility = Visibility.Visible;
    }

    public void ShowHighLights(bool Visible)
    {
      // Read-only cells never show edge markers and always keep the standard background. The right
      // edge stands in for all four, so the edges are set only when their visibility actually
      // changes.
      if (!ReadOnly)
      {
        var vis = Visible ? Visibility.Visible : Visibility.Hidden;
        if (right.Visibility != vis)
          left.Visibility = bottom.Visibility = right.Visibility = top.Visibility = vis;
        Background = Visible ? highlightBrush : standardBrush;
      }
      else
          Background = standardBrush;
    }

    public Visibility DeleteButtonVisibility { get; set; }

    public Token Token { get; set; }

    public bool HasView { get; private set; }

    public bool AllowDrag { get; set; }

    public bool IsScaled
    {
            get { return _isScaled; }
        set
        {
            if (_isScaled == value)
                return;

            _isScaled = value;
            ScaleView();
        }
    }

    #region Drap'n'drop

    private void CompositeCell_DragOver(object sender, DragEventArgs e)
    {
      var formats = e.Data.GetFormats();
            // Only drags that carry an RPToken, ViewReference or CompositeCell format are allowed;
            // any other drag is marked None and handled here.
            if (!formats.Contains(typeof(RPToken).FullName) && !formats.Contains(typeof(ViewReference).FullName) && !formats.Contains(typeof(CompositeCell).FullName))

                {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
    }

    private void DockPanel_MouseMove(object sender, MouseEventArgs e)
    {
      if (e.LeftButton == MouseButtonState.Pressed && AllowDrag && Token != null)
      {
        // DoDragDrop blocks until the drag ends; turning AllowDrop off for that time keeps the
        // cell from accepting a drop onto itself, and it is then restored.
        var savedAllowDrop = AllowDrop;
        AllowDrop = false;
        DragDrop.DoDragDrop((DependencyObject) sender, this, DragDropEffects.Move);
        AllowDrop = savedAllowDrop;
      }
    }

    private void CompositeCell_DragEnter(object sender, DragEventArgs e)
    {
            ShowHighLights(true);
        }

    private void CompositeCell_DragLeave(object sender, DragEventArgs e)
    {
      ShowHighLights(false);
    }

    #endregion

    /// <summary>
    /// A deleted table clears the view and disposes its view model.
    /// </summary>
    private void AriusWindowBase_OnTableDeleted(object sender, RoutedEventArgs e)
    {
      ClearView(true);
    }

    #region IDisposable Support

    /// <summary>
    /// SetView checks this flag so that views completing after disposal are disposed rather than
    /// shown.
    /// </summary>
    private bool disposedValue = false;

    /// <summary>
    /// The flag is set even when disposing is false, so any later Dispose call does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          ClearView(true);
        }
    
        disposedValue = true;
      }
    }

    public void Dispose()
    {
      Dispose(true);
    }
    #endregion
  }
}
