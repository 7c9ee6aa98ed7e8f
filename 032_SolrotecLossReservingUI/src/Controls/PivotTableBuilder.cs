/*
 * Extends the Syncfusion pivot schema designer with a filter area. Dropping a pivot field on the
 * template's filter list adds the PivotDimension with the same FieldHeader to Filters and marks it
 * selected. The DeleteFilter command removes a dimension and clears its mark. ShowFilter opens a
 * popup listing that dimension's field values next to the clicked button, and CloseFilter closes
 * it. Choosing a different SelectedDataset empties Filters and the pivot's columns, rows and
 * calculations.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.Controls.PivotSchemaDesigner;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Linq;
using Solrotec.LossReserving.UI.Common.Model;
using System.ComponentModel;
using System.Windows.Controls.Primitives;

namespace Solrotec.LossReserving.UI.Controls
{
    public class PivotTableBuilder : PivotSchemaDesigner
    {
        /// <summary>
        /// Dimensions is the pool that dropped fields are matched against; only SelectedDataset
        /// reacts to changes.
        /// </summary>
        public static readonly DependencyProperty
            DimensionsProperty = DependencyProperty.Register("Dimensions", typeof(IEnumerable<PivotDimension>), typeof(PivotTableBuilder), new FrameworkPropertyMetadata(null)),
            DatasetsProperty = DependencyProperty.Register("Datasets", typeof(IEnumerable),  typeof(PivotTableBuilder), new FrameworkPropertyMetadata(null)),
            SelectedDatasetProperty = DependencyProperty.Register("SelectedDataset", typeof(object), typeof(PivotTableBuilder), new FrameworkPropertyMetadata(default(object), OnSelectedDatasetChanged));

        static PivotTableBuilder()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PivotTableBuilder), new FrameworkPropertyMetadata(typeof(PivotTableBuilder)));
        }

        [Browsable(false)]
        public ListBox FilterList { get; private set; }
        [Browsable(false)]
        public Popup FilterListPopup { get; private set; }
        [Browsable(false)]
        public ObservableCollection<PivotDimension> Filters { get; private set; }

        public IEnumerable<PivotDimension> Dimensions
        {
            get => (IEnumerable<PivotDimension>)GetValue(DimensionsProperty);
            set => SetValue(DimensionsProperty, value);
        }

        public IEnumerable Datasets
        {
            get => (IEnumerable)GetValue(DatasetsProperty);
            set => SetValue(DatasetsProperty, value);
        }

        public object SelectedDataset
        {
            get => GetValue(SelectedDatasetProperty);
            set => SetValue(SelectedDatasetProperty, value);
        }

        private static void OnSelectedDatasetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = (PivotTableBuilder)d;
            var oldValue = e.OldValue;
            // Passes the current property value as the new dataset rather than reading e.NewValue.
            var newValue = me.SelectedDataset;
            me.OnSelectedDatasetChanged(oldValue, newValue);
        }

        protected virtual void OnSelectedDatasetChanged(object oldSelectedDataset, object newSelectedDataset)
        {
            // Every dimension placed for the old dataset is dropped; the dimensions' IsSelected
            // flags are not reset here.
            this.Filters.Clear();
            this.PivotControl.PivotColumns.Clear();
            this.PivotControl.PivotRows.Clear();
            this.PivotControl.PivotCalculations.Clear();
        }

        public PivotTableBuilder()
        {
            // The commands are bound on the control itself, so commands raised by buttons inside
            // its template bubble up to these handlers.
            this.CommandBindings.Add(new CommandBinding(PivotCommands.DeleteFilter, new ExecutedRoutedEventHandler(this.DeleteFilterExecuted)));
            this.CommandBindings.Add(new CommandBinding(PivotCommands.ShowFilter, new ExecutedRoutedEventHandler(this.ShowFilterExecuted)));
            this.CommandBindings.Add(new CommandBinding(PivotCommands.CloseFilter, new ExecutedRoutedEventHandler(this.CloseFilterExecuted)));

            this.Filters = new ObservableCollection<PivotDimension>();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Both parts are optional here; without PART_FilterList2 no drop handler is attached,
            // and fields cannot be dropped as filters.
            this.FilterListPopup = this.GetTemplateChild("PART_FilterPopup") as Popup;
            this.FilterList = this.GetTemplateChild("PART_FilterList2") as ListBox;

            if (this.FilterList != null)
            {
                this.FilterList.AllowDrop = true;
                this.FilterList.Drop += this.FilterList_Drop;
            }
        }

        private void FilterList_Drop(object sender, DragEventArgs e)
        {
            // Only drags that carry a PivotTableField are handled, and any other drag data is
            // ignored.
            if (e.Data.GetDataPresent(typeof(PivotTableField)))
            {
                var field = (PivotTableField)e.Data.GetData(typeof(PivotTableField));
                if (this.Dimensions != null)
                {
                    // Uses the first dimension whose FieldHeader equals the dropped field's
                    // header; with no match, or no Dimensions set, nothing is added.
                    var filterDimension = this.Dimensions.FirstOrDefault(d => d.FieldHeader == field.FieldHeader);

                    if (filterDimension != null)
                    {
                        this.Filters.Add(filterDimension);
                        filterDimension.IsSelected = true;
                    }
                }
            }
        }
        public void DeleteFilterExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The dimension to act on travels in the Tag of the button that raised the command.
            var button = e.OriginalSource as Button;

            if (button != null && button.Tag != null)
            {
                var filterDimension = button.Tag as PivotDimension;

                if (filterDimension != null)
                {
                    this.Filters.Remove(filterDimension);
                    // Clearing IsSelected reverses the flag that was set when the dimension was
                    // dropped in.
                    filterDimension.IsSelected = false;
                }
            }
        }

        public void ShowFilterExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var button = e.OriginalSource as Button;

            if (button != null && button.Tag != null)
            {
                var filterDimension = button.Tag as PivotDimension;
                // The popup is placed against the clicked button, and its DataContext becomes that
                // dimension's FieldValues for the list inside it.
                this.FilterListPopup.PlacementTarget = button;
                this.FilterListPopup.IsOpen = true;
                this.FilterListPopup.DataContext = filterDimension.FieldValues;
            }
        }

        public void CloseFilterExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Only hides the popup; its DataContext stays until the next ShowFilter replaces it.
            this.FilterListPopup.IsOpen = false;
        }
    }
}
