using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Syncfusion.Windows.Controls.Grid;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for SelectTodSourceForSegmentsDialog.xaml
	/// </summary>
	public partial class SelectTodSourceForSegmentsDialog : Window
    {
        public SelectTodSourceForSegmentsDialog()
        {
            InitializeComponent();

            // Converting this to a Loaded event because the StrongWeakCollectionChanged
            // event on the ObservableCollection<TodSource> that this grid's binded to
            // sometimes resets the current item to index -1 for the choose first segment combobox.
            // This is meant to fix that.
            Loaded += SelectTodSourceForSegmentsDialog_Loaded;
        }

        private void SelectTodSourceForSegmentsDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the window is reloaded, so the handler detaches itself
            // and the move to the first row runs only once.
            Loaded -= SelectTodSourceForSegmentsDialog_Loaded;
            // This runs after the bindings have settled, so a reset from the collection cannot
            // undo it. An empty view leaves the current position at -1.
            CollectionViewSource.GetDefaultView(SegmentGrid.ItemsSource)?.MoveCurrentToFirst();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
