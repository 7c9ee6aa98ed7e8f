/*
 * Code-behind for a settings window with three grids: statistics, external factor libraries and
 * historical factor libraries. For each grid, the constructor keeps the grid's selection and its
 * collection view's current item in step in both directions. For the two library grids, the same
 * handlers enable the library buttons only while there is a current item. Each button handler
 * takes the DeterministicSettingsVM from DataContext, opens a modal dialog where needed and
 * applies the result through that view model's factor managers. OK commits through CommitCommand
 * before closing. Unloading clears TabControlExt's drag state and queues disposal of child
 * controls.
 */
using Solrotec.LossReserving.UI.Common.Helpers;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.LossReserving.UI.Views.Dialogs;
using Syncfusion.Windows.ComponentModel;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Solrotec.ReservePro.ObjectModel;

namespace Solrotec.LossReserving.UI.Views
{
   /// <summary>
   /// Represents a window containing deterministic settings.
   /// </summary>
   public partial class DeterministicSettings
   {
      public DeterministicSettings()
      {
         InitializeComponent();
         Unloaded += OnUnloaded;

         // Runs once the grid model exists: header text wraps with 10/3 margins, and row 0 is
         // resized so that the wrapped text fits.
         StatGrid.ModelLoaded += (s, e) =>
         {
            StatGrid.Model.HeaderStyle.TextWrapping = TextWrapping.Wrap;
            StatGrid.Model.HeaderStyle.TextTrimming = TextTrimming.None;
            StatGrid.Model.HeaderStyle.TextMargins = new Syncfusion.Windows.Controls.Cells.CellMarginsInfo(10, 3, 10, 3);
            StatGrid.Model.HeaderStyle.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            StatGrid.Model.Options.CurrentCellBorder = Brushes.Black;
            StatGrid.Model.Options.CurrentCellBorderWidth = 1;
            StatGrid.Model.ResizeRowsToFit(Syncfusion.Windows.Controls.Grid.GridRangeInfo.Row(0));
         };

         // Sync works both ways: the view's CurrentChanged sets SelectedItem, and the
         // SelectedItems handler below moves the view's current item.
         StatGrid.ItemsSourceChanged += (s, e) =>
         {
            // Clear current selection at the grid when the items source are changed.
            StatGrid.SelectedItem = null;

            // Only a source that is itself an ICollectionView gets the CurrentChanged handler.
            // Each new source of that kind gets its own handler.
            var view = StatGrid.ItemsSource as ICollectionView;
            if (view != null)
            {
               view.CurrentChanged += (s1, e1) =>
               {
                  // When the grid has items already and the current item of
                  // the items source has changed, update the grid's selected item.
                  StatGrid.SelectedItem = view.CurrentItem;
               };
            }
         };

         StatGrid.SelectedItems.CollectionChanged += (s, e) =>
         {
            // When the grid's selected item changed, update
            // the items source's current view to the grid's selected item.
            var view = CollectionViewSource.GetDefaultView(StatGrid.ItemsSource);
            // For an ICollectionView source, GetDefaultView returns that same view, so this
            // handler and the CurrentChanged handler act on one view.
            if (view != null)
            {
               view.MoveCurrentTo(StatGrid.SelectedItem);
            }
         };

         ExternalFactorsGrid.ItemsSourceChanged += (s, e) =>
         {
            // When the grid has items already and the current item of
            // the items source has changed, update the grid's selected item.
            var view = ExternalFactorsGrid.ItemsSource as ICollectionView;
            if (view != null)
            {
               // The five library buttons follow the current item: when the view has no current
               // item (CurrentItem null), all five are disabled.
               view.CurrentChanged += (s1, e1) => 
               {
                  ExternalFactorsGrid.SelectedItem = view.CurrentItem;
                  var enabled = (ExternalFactorsGrid.SelectedItem != null);
                  RefreshExternalFactorsButton.IsEnabled = enabled;
                  EditExternalFactorsButton.IsEnabled = enabled;
                  ViewExternalFactorsButton.IsEnabled = enabled;
                  DeleteExternalFactorsButton.IsEnabled = enabled;
                  MapSegmentsToExternalFactorsSetsButton.IsEnabled = enabled;
               };
            }
         };

         ExternalFactorsGrid.SelectedItems.CollectionChanged += (s, e) =>
         {
            // When the grid's selected item changed, update
            // the items source's current view to the grid's selected item.
            var view = CollectionViewSource.GetDefaultView(ExternalFactorsGrid.ItemsSource);
            if (view != null)
            {
               view.MoveCurrentTo(ExternalFactorsGrid.SelectedItem);
            }
         };

         HistoricalFactorsGrid.ItemsSourceChanged += (s, e) =>
         {
            // When the grid has items already and the current item of
            // the items source has changed, update the grid's selected item.
            var view = HistoricalFactorsGrid.ItemsSource as ICollectionView;
            if (view != null)
            {
               // Same pattern as the external factors grid, driving the two historical library
               // buttons.
               view.CurrentChanged += (s1, e1) =>
               {
                  HistoricalFactorsGrid.SelectedItem = view.CurrentItem;
                  var enabled = (HistoricalFactorsGrid.SelectedItem != null);
                  ViewHistoricalFactorsLibraryButton.IsEnabled = enabled;
                  DeleteHistoricalFactorsLibraryButton.IsEnabled = enabled;
               };
            }
         };

         HistoricalFactorsGrid.SelectedItems.CollectionChanged += (s, e) =>
         {
            // When the grid's selected item changed, update
            // the items source's current view to the grid's selected item.
            var view = CollectionViewSource.GetDefaultView(HistoricalFactorsGrid.ItemsSource);
            if (view != null)
            {
               view.MoveCurrentTo(HistoricalFactorsGrid.SelectedItem);
            }
         };
      }

      /// <summary>
      /// Tasks to do when this window is closed
      /// </summary>
      private void OnUnloaded(object sender, RoutedEventArgs e)
      {
         // reset drag source object
         TabControlExt.DragSourceObject = null;
         // Both are static members of TabControlExt, so clearing them releases the drag values it
         // holds from this window.
         TabControlExt.DraggedItem = null;

         // DisposeAllChildren is called at end of dispatcher queue
         // to assure that its executed after all timers are stopped
         Dispatcher.InvokeAsync(() => DisposeHelper.DisposeAllChildren(this), System.Windows.Threading.DispatcherPriority.Background);
      }

      private void OkButton_Click(object sender, RoutedEventArgs e)
      {
         // OK keeps the edits (statistics, interpolation, factor libraries); closing otherwise drops them.
         (DataContext as DeterministicSettingsVM)?.CommitCommand.Execute(null);
         // The ?. skips the commit when DataContext is not a DeterministicSettingsVM, but the
         // window closes either way.
         Close();
      }

      private void ImportExternalFactorsButton_Click(object sender, RoutedEventArgs e)
      {
         // An exception from the dialog or the import is caught here and the handler returns; the
         // message is only kept in a local.
         try
         {
            var viewModel = DataContext as DeterministicSettingsVM;
            var importExternalFactorLibraryWindow = new ImportExternalFactorLibraryWindow();
            if (importExternalFactorLibraryWindow.ShowDialog() == true)
            {
               // Runs only when the dialog returns true; the file and comments come from the
               // dialog's properties.
               viewModel.ExternalFactorsManagerVM.ImportFromFile("", importExternalFactorLibraryWindow.ExternalFactorsLibraryFile, importExternalFactorLibraryWindow.Comments);
            }
         }
         catch (Exception ex)
         {
            var message = ex.Message;
         }
      }

      private void RefreshExternalFactorsButton_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            var viewModel = DataContext as DeterministicSettingsVM;
            var externalFactorsManagerVM = viewModel.ExternalFactorsManagerVM;
            // The grid's selected row is the library that gets updated. It is reread from the
            // manager's current ExternalFactorsLibrary.SourceFile with its existing comments.
            var externalFactorsLibrary = ExternalFactorsGrid.SelectedItem as Solrotec.LossReserving.UI.ViewModel.Model.ExternalFactorsLibrary;
            externalFactorsManagerVM.ImportFromFileToEdit(externalFactorsManagerVM.ExternalFactorsLibrary.SourceFile, "", externalFactorsManagerVM.ExternalFactorsLibrary.SourceFile, externalFactorsManagerVM.ExternalFactorsLibrary.Comments, externalFactorsLibrary);
            // Refreshing the grid's view shows the re-imported values without replacing the items
            // source.
            ExternalFactorsGrid.Model.View.Refresh();
         }
         catch (Exception ex)
         {
            var message = ex.Message;
         }
      }

      private void EditExternalFactorsButton_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            var viewModel = DataContext as DeterministicSettingsVM;
            var externalFactorsManagerVM = viewModel.ExternalFactorsManagerVM;
            // The dialog starts from the current source file and comments; on OK, the file and
            // comments chosen in the dialog are used instead.
            var editExternalFactorLibraryWindow = new EditExternalFactorLibraryWindow(externalFactorsManagerVM.ExternalFactorsLibrary.SourceFile, externalFactorsManagerVM.ExternalFactorsLibrary.Comments);
            if (editExternalFactorLibraryWindow.ShowDialog() == true)
            {
               // The view model is read again from DataContext after the modal dialog has closed.
               externalFactorsManagerVM = (DataContext as DeterministicSettingsVM).ExternalFactorsManagerVM;
               var externalFactorsLibrary = ExternalFactorsGrid.SelectedItem as Solrotec.LossReserving.UI.ViewModel.Model.ExternalFactorsLibrary;
               externalFactorsManagerVM.ImportFromFileToEdit(externalFactorsManagerVM.ExternalFactorsLibrary.SourceFile, "", editExternalFactorLibraryWindow.ExternalFactorsLibraryFile, editExternalFactorLibraryWindow.Comments, externalFactorsLibrary);
               ExternalFactorsGrid.Model.View.Refresh();
            }
         }
         catch (Exception ex)
         {
            var message = ex.Message;
         }
      }

      private void ViewExternalFactorsButton_Click(object sender, RoutedEventArgs e)
      {
         // Declared outside the try so that the finally block can reach it.
         Solrotec.LossReserving.UI.ViewModel.ReservePro.ExternalFactorsManagerVM externalFactorsManagerVM = null;
         try
         {
            var viewModel = DataContext as DeterministicSettingsVM;
            externalFactorsManagerVM = viewModel.ExternalFactorsManagerVM;
            var viewExternalFactorsLibraryWindow = new ViewExternalFactorsLibraryWindow(externalFactorsManagerVM);
            if (viewExternalFactorsLibraryWindow.ShowDialog() == true)
            {
               // Selection changes made in the viewer are committed only when it returns true.
               externalFactorsManagerVM.ExternalFactorsLibrary.CommitSelectionChanges();
            }
         }
         catch (Exception ex)
         {
            var message = ex.Message;
         }
         finally
         {
            // Temporary sets are cleared after OK, cancel or an exception alike. The ?. chain also
            // covers a failure before the manager was obtained.
            externalFactorsManagerVM?.ExternalFactorsLibrary?.ClearTempExternalFactorsSets();
         }
      }

      private void DeleteExternalFactorsButton_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            var viewModel = DataContext as DeterministicSettingsVM;
            // Yes is the default button, so pressing Enter confirms the deletion.
            var result = MessageBox.Show("When a development factor library is deleted all data in the library is deleted.  This action cannot be undone.  Are you sure you want to delete this library?", "Arius", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
            if (result == MessageBoxResult.Yes)
            {
               viewModel.ExternalFactorsManagerVM.Delete();
               // The net size is unchanged; the two assignments each set the window's Height after
               // the delete.
               Height++;
               Height--;
            }
         }
         catch (Exception ex)
         {
            var message = ex.Message;
         }
      }

      private void MapSegmentsToExternalFactorsSetsButton_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            var viewModel = DataContext as DeterministicSettingsVM;
            var externalFactorsSetsToSegmentMapperWindow = new ExternalFactorsSetsToSegmentMapperWindow(viewModel.ExternalFactorsManagerVM);
            // The mapper gets the same ExternalFactorsManagerVM instance as this window, and its
            // dialog result is not checked.
            externalFactorsSetsToSegmentMapperWindow.ShowDialog();
         }
         catch (Exception ex)
         {
            var message = ex.Message;
         }
      }

      private void ViewHistoricalFactorsLibraryButton_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            var viewModel = DataContext as DeterministicSettingsVM;
            // Unlike the external factors viewer, nothing is committed or cleared after this
            // dialog closes.
            var viewHistoricalFactorsLibraryWindow = new ViewHistoricalFactorsLibraryWindow(viewModel.HistoricalFactorsManagerViewModel);
            viewHistoricalFactorsLibraryWindow.ShowDialog();
         }
         catch (Exception ex)
         {
            var message = ex.Message;
         }
      }

      private void DeleteHistoricalFactorsLibraryButton_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            var viewModel = DataContext as DeterministicSettingsVM;
            var result = MessageBox.Show("When a historical factor library is deleted all data in the library is deleted.  This action cannot be undone.  Are you sure you want to delete this library?", "Arius", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
            if (result == MessageBoxResult.Yes)
            {
               // Same confirm-then-delete steps as for external factors, applied to
               // HistoricalFactorsManagerViewModel.
               viewModel.HistoricalFactorsManagerViewModel.Delete();
               Height++;
               Height--;
            }
         }
         catch (Exception ex)
         {
            var message = ex.Message;
         }
      }

      private void ExhibitTypeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         // SelectionChanged can fire while InitializeComponent is still loading the XAML, before
         // StatGrid is assigned.
         if (StatGrid == null)
         {
            return;
         }

         // Changing the exhibit type clears both the grid selection and the view's current item,
         // so no row stays selected across types.
         StatGrid.SelectedItem = null;
         var view = CollectionViewSource.GetDefaultView(StatGrid.ItemsSource);
         if (view != null)
         {
            view.MoveCurrentTo(null);
         }
      }

      private void InterpolationSettingsButton_Click(object sender, RoutedEventArgs e)
      {
         var viewModel = DataContext as DeterministicSettingsVM;
         // The settings object becomes the dialog's DataContext and is passed back to the view
         // model only when the dialog returns true.
         var interpolationSettings = viewModel.GetInterpolationSelectionForHistoricalFactors();
         var window = new HistoricalFactorsInterpolationSettings
         {
            DataContext = interpolationSettings
         };
         var result = window.ShowDialog();
         if (result == true)
         {
            viewModel.SetInterpolationSelectionForHistoricalFactors(interpolationSettings);
         }
      }
   }
}
