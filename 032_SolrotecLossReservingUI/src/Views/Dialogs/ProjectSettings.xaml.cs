using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Helpers;
using Syncfusion.Windows.ComponentModel;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    public partial class ProjectSettings : ChromelessWindow, ISpecialWindow
    {
        /// <summary>
        /// ShouldClose and ShouldMinimize both report false, so the ISpecialWindow contract sees
        /// this window as one that neither closes nor minimizes on that request.
        /// </summary>
        public bool ShouldClose => false;
        public bool ShouldMinimize => false;

        public ProjectSettings()
        {
            InitializeComponent();
            Unloaded += OnUnloaded;

            // This is kinda poopy, but we're stuck with it for now.

            // It fixes issues with the other kinda poopy code that prevents new ITODSource panels from being deleted.

            // The Delete button for that btw takes the shape of an uppercase 'T'. I know there's probably
            // actually a delete button somewhere but it's never actually been hooked up and forcing selection
            // to the current item seems to do the trick.
            SegmentGrid.ItemsSourceChanged += (s, e) =>
            {
                // Only a collection view raises CurrentChanged; any other ItemsSource leaves the
                // grid without the selection sync.
                if (!(SegmentGrid.ItemsSource is ICollectionView collectionView))
                {
                    return;
                }

                // A handler is added for each new ItemsSource and none is ever removed, so views
                // swapped in repeatedly keep the earlier handlers attached.
                collectionView.CurrentChanged += (s1, e1) =>
                {
                    // Don't move this to OnSegmentGridItemsSourceChanged unless you wanna deal with nullrefs for
                    // sure.
                    SegmentGrid.SelectedItem = collectionView.CurrentItem;
                };
            };
            ((ObservableCollection<object>) SegmentGrid.SelectedItems).CollectionChanged += (s, e) => CollectionViewSource.GetDefaultView(SegmentGrid.ItemsSource)?.MoveCurrentTo(SegmentGrid.SelectedItem);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the static drag state keeps TabControlExt from holding on to this window's
            // tab items after it unloads.
            TabControlExt.DragSourceObject = null;
            TabControlExt.DraggedItem = null;
            // Disposal waits for Background priority, so it runs after the pending unload and
            // layout work instead of tearing down children that are still in use.
            Dispatcher.InvokeAsync(() => {
                DisposeHelper.DisposeAllChildren(this);
            }, System.Windows.Threading.DispatcherPriority.Background);

        }


        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            (TryFindResource("SegmentsInfoVM") as IDisposable)?.Dispose();
            // Clearing the Form's DataContext after the segments view model is disposed stops the
            // bindings from reaching that disposed object.
            Form.DataContext = null;
        }

        #region Fixes an issue where if you open a control in the TOD-Sources segment management, and then go to
        // add or delete a segment, the selected TOD source will be added to the newly added segment, rather than to
        // the segment that was going to be if you hadn't added the new one.

        // Normally, changes to the TODSource combo box commit data when the escape, tab, or enter keys get pressed,
        // but this commits data to the new segment, rather than the previously selected one.
        #endregion
        private void SegmentManagerLostFocus(object sender, RoutedEventArgs e)
        {

            // The editors we're looking for are in the Synfcusion class GridDataControl
            if (!(e.Source is GridDataControl segmentGrid))
            {
                return;
            }

            // This should only commit data when a text box loses focus.
            if (!(e.OriginalSource is TextBox))
            {
                return;
            }

            // The edit state sits on the Syncfusion grid model, not on the TextBox that raised the
            // event.
            GridCurrentCell currentCell = segmentGrid.Model.Grid.CurrentCell;

            if (null == currentCell || !currentCell.IsEditing)
            {
                return;
            }


            // Confirming before Deactivate writes the edit to the row that is current now, before
            // an add or delete can move the current row to another segment.
            currentCell.ConfirmChanges();
            currentCell.Deactivate();

        }

    }
}
