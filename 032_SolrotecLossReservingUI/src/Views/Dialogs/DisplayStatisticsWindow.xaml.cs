/*
 * Code-behind for a statistics view exported through MEF as a UserControl, with a new instance per
 * import. It links two multi-select grids, one for exhibits without statistics and one for
 * exhibits with them, to a DisplayStatisticsVm data context. Each selection change copies the
 * grid's full selection into the matching view-model list and sets whether displaying or hiding
 * statistics is allowed. With any other data context, the handlers return at once.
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
    /// Interaction logic for DisplayStatisticsWindow.xaml
    /// </summary>
    [Export("DisplayStatisticsWindow",
        typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DisplayStatisticsWindow
    {
        /// <summary>
        /// Constructor
        /// </summary>

        public DisplayStatisticsWindow()
        {
            InitializeComponent();

            this.ExhibitsWithoutStatsGrid.SelectedItems.CollectionChanged += (s, e) =>
            {
                // Enable Display Stats if something is selected
                var dataContext = DataContext as DisplayStatisticsVm;
                if (dataContext == null)
                {
                    return;
                }
                // The list is cleared and refilled on every change, so it always equals the grid's
                // current selection instead of accumulating.
                dataContext.SelectedExhibitsWithoutStatistics.Clear();
                int count = 0;
                if (this.ExhibitsWithoutStatsGrid.SelectedItems != null
                    && this.ExhibitsWithoutStatsGrid.SelectedItems.Count > 0)
                {
                    var stuff = new System.Collections.ObjectModel.ObservableCollection<ExhibitDescriptionData>();
                    // Cast requires every selected row to be an ExhibitDescriptionData, and any
                    // other item type throws.
                    foreach (var item in this.ExhibitsWithoutStatsGrid.SelectedItems.Cast<ExhibitDescriptionData>())
                    {
                        stuff.Add(item);
                    }

                    dataContext.SelectedExhibitsWithoutStatistics.AddRange(stuff);
                    count = stuff.Count;
                }
                else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                {
                    // When the last row was deselected by a removal, the grid's SelectedItem is
                    // reset too.
                    this.ExhibitsWithoutStatsGrid.SelectedItem = null;
                }

                // For example, two selected rows give count 2 and enable displaying, while an
                // empty selection gives 0 and disables it.
                dataContext.CanDisplayStatistics = (count > 0);
            };

            this.ExhibitsWithStatsGrid.SelectedItems.CollectionChanged += (s, e) =>
            {
                // Enable Remove Stats if something is selected
                var dataContext = DataContext as DisplayStatisticsVm;
                if (dataContext == null)
                {
                    return;
                }
                dataContext.SelectedExhibitsWithStatistics.Clear();
                int count = 0;
                if (this.ExhibitsWithStatsGrid.SelectedItems != null && this.ExhibitsWithStatsGrid.SelectedItems.Count > 0)
                {
                    var stuff = new System.Collections.ObjectModel.ObservableCollection<ExhibitDescriptionData>();
                    foreach (var item in this.ExhibitsWithStatsGrid.SelectedItems.Cast<ExhibitDescriptionData>())
                    {
                        stuff.Add(item);
                    }

                    dataContext.SelectedExhibitsWithStatistics.AddRange(stuff);
                    count = stuff.Count;
                }

                // Same rule for hiding: it is enabled only while at least one row in the
                // with-statistics grid is selected.
                dataContext.CanHideStatistics = (count > 0);
            };
        }
    }
}
