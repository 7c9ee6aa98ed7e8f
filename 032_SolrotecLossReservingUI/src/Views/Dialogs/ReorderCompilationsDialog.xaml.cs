/*
 * Lets the user reorder compilations through combo boxes, one per compilation, each listing every
 * compilation. Loaded gives box i the i-th compilation, and picking a value swaps it with the box
 * that held it, so each compilation stays selected exactly once. GetCompilationsWithNewOrder reads
 * the selections from top to bottom.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Solrotec.LossReserving.UI.ViewModel;
using Syncfusion.Windows.Shared;


namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for ReorderCompilationsDialog.xaml
    /// </summary>
    public partial class ReorderCompilationsDialog : ChromelessWindow
    {
        public ReorderCompilationsDialog()
        {
            InitializeComponent();
            Loaded += ReorderCompilationsDialog_Loaded;
        }

        public CompilationCollection Compilations
        {
            get => (CompilationCollection)DataContext;
            set
            {
                // Boxes are rebuilt only when a different collection is assigned, so reassigning
                // the same one keeps the current choices.
                if (DataContext != value)
                {
                    DataContext = value;
                    GenerateComboBoxes();
                }
            }
        }

        public IEnumerable<CompilationModel> GetCompilationsWithNewOrder()
        {
            // Evaluated lazily in panel order, so it reflects the selections at the moment it is
            // enumerated.
            foreach(ComboBox comboBox in CompilationsPanel.Children)
            {
                yield return (CompilationModel)comboBox.SelectedItem;
            }
        }

        private void GenerateComboBoxes()
        {
            // Clearing first keeps the old boxes from staying alongside the new ones.
            CompilationsPanel.Children.Clear();

            foreach(CompilationModel compilation in Compilations)
            {
                ComboBox comboBox = new ComboBox
                {
                    ItemsSource = Compilations,
                    DisplayMemberPath = "Name"
                };
                comboBox.SelectionChanged += ComboBox_SelectionChanged;

                CompilationsPanel.Children.Add(comboBox);
            }
        }

        // The only reason this stuff is here is biz logic is forcing the UI to be a shorter height
        private void ReorderCompilationsDialog_Loaded(object sender, RoutedEventArgs e)
        {
            int i = 0;

            foreach(ComboBox comboBox in CompilationsPanel.Children)
            {
                comboBox.SelectedIndex = i++;
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A box's first selection, made from no selection, has no removed item and causes no
            // swap. Example: with boxes holding A, B and C, picking C in the first box gives the
            // third box A, for C, B, A. That swap raises this handler for the third box, but no
            // other box still holds A, so it stops there.
            if (IsLoaded && e.RemovedItems.Count > 0 && e.AddedItems.Count > 0)
                {
                var removedItem = e.RemovedItems[0];
                var addedItem = e.AddedItems[0];

                foreach (ComboBox otherComboBox in CompilationsPanel.Children)
                {
                    if (!ReferenceEquals(otherComboBox, sender) && otherComboBox.SelectedItem == addedItem)
                    {
                        otherComboBox.SelectedItem = removedItem;
                    }
                }
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
