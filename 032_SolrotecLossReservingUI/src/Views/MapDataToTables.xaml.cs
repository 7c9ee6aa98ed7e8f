/*
 * A dialog window that creates its own view model and, each time its data context changes, turns
 * the second visible grid column into a drop-down of the view model's available tables. It closes
 * with a positive result on OK, and when unloaded it queues disposal of its children.
 */
using Solrotec.LossReserving.UI.Common.Helpers;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using System.Windows;
using System.Windows.Threading;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for MapDataToTables.xaml
    /// </summary>
    public partial class MapDataToTables : Window
    {
        public MapDataToTables()
        {
            InitializeComponent();

            // Assigning VM sets DataContext, which raises OnPropertyChanged and configures the
            // drop-down column straight away.
            VM = new MapDataToTablesViewModel(null, null, false, false);

            this.Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Queued at background priority, so disposal runs after the dispatcher's
            // higher-priority pending work.
            this.Dispatcher.InvokeAsync(() => DisposeHelper.DisposeAllChildren(this), DispatcherPriority.Background);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == DataContextProperty)
            {
                // Column 1 picks a table from a drop-down whose choices follow the current view
                // model; with none, it gets an empty list instead of null.
                datagrid1.VisibleColumns[1].ColumnStyle.CellType = "ComboBox";
                datagrid1.VisibleColumns[1].ColumnStyle.ItemsSource = (System.Collections.IEnumerable)VM?.AvailableTables ?? new string[] { };
            }
        }

        public MapDataToTablesViewModel VM
        {
            // A direct cast, so a DataContext of another type throws, while null stays null.
            get { var vm = (MapDataToTablesViewModel)DataContext; return vm; }
            set { DataContext = value; }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and returns true to the
            // caller.
            DialogResult = true;
        }
    }
}
