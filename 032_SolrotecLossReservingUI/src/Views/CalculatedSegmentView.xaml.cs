/*
 * Filters the rows of a grid by a case-insensitive substring typed into a text box. The filter
 * predicate is attached to the grid model's view whenever the data context or items source
 * changes, because a new view would not carry it. Text edits only store the trimmed text and
 * refresh the filters already attached.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Syncfusion.Windows.Controls.Grid;
using Solrotec.LossReserving.UI.ViewModel;
using System.Windows.Controls;
using Syncfusion.Windows.ComponentModel;
using Syncfusion.Windows.Data;
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for CalculatedSegmentView.xaml
    /// </summary>
    [Export("CalculatedSegmentView", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CalculatedSegmentView : UserControl
    {
        /// <summary>
        /// Null means no filter is active. It is written by the text-changed handler and read by
        /// NameFilter.
        /// </summary>
        private string nameText = null;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == FrameworkElement.DataContextProperty)
            {
                ApplyNameFilter();
            }
        }

        private void ApplyNameFilter()
        {
            // The model or view may not exist yet, for example before the items source is set, in
            // which case the items-source handler attaches the filter later.
            if (TableGrid.Model != null && TableGrid.Model.View != null)
            {
                ((ICollectionView)TableGrid.Model.View).Filter = NameFilter;
                TableGrid.Model.View.RefreshFilters();
            }
        }

        private bool NameFilter(object obj)
        {
            var row = obj as SegmentTableMathItemConfigurationViewModel;
            // Rows of other types pass, and a null filter text passes every row; for example
            // "loss" matches "Paid Loss".
            return nameText == null || row == null || row.Name.IndexOf(nameText, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public CalculatedSegmentView()
        {
            InitializeComponent();
        }

        private void TableGrid_OnItemsSourceChanged(object sender, Syncfusion.Windows.ComponentModel.SyncfusionRoutedEventArgs args)
        {
            ApplyNameFilter();
        }

        private void NameFilterText_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            nameText = (NameFilterText.Text ?? "").Trim();
            // Whitespace-only input becomes null, so every row is shown again.
            if (string.IsNullOrWhiteSpace(nameText))
            {
                nameText = null;
            }
            if (TableGrid.Model != null && TableGrid.Model.View != null)
            {
                TableGrid.Model.View.RefreshFilters();
            }
        }
    }
}
