/*
 * Code-behind for an exhibit-picking view exported through MEF as a UserControl, with a new
 * instance per import. It wires two multi-select grids, one for exhibits without default Sdfs and
 * one for exhibits that have them, to a ChooseExhibitsForDefaultSdfsViewModel data context. On
 * every selection change the whole selected set is copied into the matching view-model collection,
 * and the flag that enables the corresponding command is recomputed. If the data context is not
 * that view model, the handlers do nothing.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for ChooseExhibitsForDefaultSdfsWindow.xaml
    /// </summary>
    [Export("ChooseExhibitsForDefaultSdfsWindow",
        typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ChooseExhibitsForDefaultSdfsWindow
    {
        /// <summary>
        /// Constructor
        /// </summary>

        public ChooseExhibitsForDefaultSdfsWindow()
        {
            InitializeComponent();

            // Rebuilds SelectedExhibitsWithoutDefaultSdfs from scratch on each change instead of
            // applying the event's delta, so the view-model list always matches the grid's
            // selection.
            this.ExhibitsWithoutDefaultSdfs.SelectedItems.CollectionChanged += (s, e) =>
            {
                // Enable Choose Sdfs if something is selected
                var dataContext = DataContext as ChooseExhibitsForDefaultSdfsViewModel;
                if (dataContext == null)
                {
                    return;
                }
                dataContext.SelectedExhibitsWithoutDefaultSdfs.Clear();
                int count = 0;
                if (this.ExhibitsWithoutDefaultSdfs.SelectedItems != null
                    && this.ExhibitsWithoutDefaultSdfs.SelectedItems.Count > 0)
                {
                    var selectedExhibits = new System.Collections.ObjectModel.ObservableCollection<ExhibitDescriptionData>();
                    // Cast throws if a selected row is not an ExhibitDescriptionData, so the grid
                    // must be bound to items of that type.
                    foreach (var item in this.ExhibitsWithoutDefaultSdfs.SelectedItems.Cast<ExhibitDescriptionData>())
                    {
                        selectedExhibits.Add(item);
                    }

                    dataContext.SelectedExhibitsWithoutDefaultSdfs.AddRange(selectedExhibits);
                    count = selectedExhibits.Count;
                }
                else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                {
                    // When the selection was emptied by a removal, the grid's single SelectedItem
                    // is cleared as well.
                    this.ExhibitsWithoutDefaultSdfs.SelectedItem = null;
                }

                // For example, selecting three rows gives count 3 and enables the choose command,
                // while deselecting them all leaves count 0 and disables it.
                dataContext.CanSelect = (count > 0);
            };

            // Mirrors the handler above for the grid of exhibits that already have default Sdfs,
            // but it has no branch that clears SelectedItem when the selection empties.
            this.ExhibitsWithDefaultSdfs.SelectedItems.CollectionChanged += (s, e) =>
            {
                // Enable Remove Sdfs if something is selected
                var dataContext = DataContext as ChooseExhibitsForDefaultSdfsViewModel;
                if (dataContext == null)
                {
                    return;
                }
                dataContext.SelectedExhibitsWithDefaultSdfs.Clear();
                int count = 0;
                if (this.ExhibitsWithDefaultSdfs.SelectedItems != null
                    && this.ExhibitsWithDefaultSdfs.SelectedItems.Count > 0)
                {
                    var selectedExhibits = new System.Collections.ObjectModel.ObservableCollection<ExhibitDescriptionData>();
                    foreach (var item in this.ExhibitsWithDefaultSdfs.SelectedItems.Cast<ExhibitDescriptionData>())
                    {
                        selectedExhibits.Add(item);
                    }

                    dataContext.SelectedExhibitsWithDefaultSdfs.AddRange(selectedExhibits);
                    count = selectedExhibits.Count;
                }

                dataContext.CanUnselect = (count > 0);
            };
        }
    }
}
