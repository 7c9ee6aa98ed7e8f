/*
 * Code-behind for a formula editor whose DataContext is a FormulaBuilderVM. Double-clicking an
 * item in a list inserts text into the expression text box: either a text-and-offset pair supplied
 * by the view model, or the item's ToString. The caret is then moved to the end of the inserted
 * text, or back from the end by the offset. Selection changes in the function list toggle an
 * example panel, and selection changes in the category combo relabel a grid column and resize the
 * name column.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solrotec.LossReserving.UI.Views;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// Interaction logic for FormulaEditor.xaml
    /// </summary>
    public partial class FormulaEditor : UserControl
    {
        private readonly Hashtable _ht = new Hashtable();

        internal FormulaBuilderVM VM
        {
            get => (FormulaBuilderVM) DataContext;
            private set => DataContext = value;
        }

        public FormulaEditor()
        {
            this.InitializeComponent();
            // The sort applies to the list's item view, so functions are shown alphabetically by
            // Name whatever order the source holds.
            this.FunctionListLb.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        private void ListBoxDoubleClicked(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the element that was actually clicked, so a double-click that does not
            // land inside a ListBoxItem finds null and inserts nothing.
            var lbi = MyVisualTreeHelper.FindAncestor<ListBoxItem>(e.OriginalSource as DependencyObject);
            if (lbi?.DataContext != null)
            {
                var vm = this.DataContext as FormulaBuilderVM;
                // The first tuple item is the text to insert and the second is how far to pull the
                // caret back; a null result, or a missing view model, falls back to the item's
                // ToString with no adjustment.
                var stringId = vm?.GetStringId(lbi.DataContext);

                if (stringId != null)
                {
                    this.InsertIntoExpression(stringId.Item1, stringId.Item2);
                }
                else
                {
                    // Add selected item to expression text
                    this.InsertIntoExpression(lbi.DataContext.ToString(), 0);
                }
            }
        }

        /// <summary>
        /// Setting SelectedText replaces the current selection and leaves the inserted text
        /// selected, so SelectionStart plus SelectionLength is the end of the insert; for example
        /// "SUM()" inserted at 10 with posAdjust 1 puts the caret at 10 + 5 - 1 = 14, between the
        /// brackets.
        /// </summary>
        private void InsertIntoExpression(string text, int posAdjust)
        {
            // Add selected item to expression text
            this.expressionTB.SelectedText = text;

            // place the cursor at the end of the newly added text
            var posSave = this.expressionTB.SelectionStart;
            var lenSave = this.expressionTB.SelectionLength;
            this.expressionTB.Select(posSave + lenSave - posAdjust, 0);
        }

        private void FunctionListLb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the example's layout space reserved while no
            // example text is present.
            if (this.txbExampleText.Text.Trim().Length > 0)
                this.txbExample.Visibility = Visibility.Visible;
            else
                this.txbExample.Visibility = Visibility.Hidden;
        }

        private void ArrayCategoryCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A SelectedIndex of -1 means the selection was cleared, so there is nothing to
            // relabel.
            if (!(sender is ComboBox arrayCombo) || arrayCombo.SelectedIndex <= -1) { return; }

            var desc = arrayCombo.SelectedItem as FormulaBuilderVM.TopLevelDescriptor;

            // Change header depending on the items to show - columns or entities
            var gridView = this.lvwCategoryDetails.View as GridView;
            // The third column holds the number or identifier of each listed item, and its header
            // changes with the kind of item shown.
            var gridViewColumn = gridView?.Columns[2];

            // Only the exact label "Columns" gets the column-number header; every other category
            // is shown with "ID".
            if (desc.Label == "Columns")
            {
                gridViewColumn.Header = "Col#";
            }
            else
            {
                gridViewColumn.Header = "ID";
            }

            //size the Gridview width column to the maximum Name we show
            if ((int) desc.Category > 0 && this.lvwCategoryDetails.Items.Count > 0)
            {
                // Recomputed only for a category whose numeric value is above zero and only when
                // the list has rows to measure.
                VM.NameWidth = CommonCode.ReturnMaxNamePixils(this.lvwCategoryDetails, CommonCode.NameTypes.FormulaListItem);
            }
        }
    }
}
