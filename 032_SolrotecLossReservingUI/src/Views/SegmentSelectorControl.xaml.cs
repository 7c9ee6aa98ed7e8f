/*
 * Shows segment records in a grid whose columns adapt to the bound data and to the DataContext's
 * selection mode. When the items source changes, a lazy container first runs its deferred action,
 * and in single-selection mode the default view's current item is moved to the container's
 * selected item. As columns are queried, IsSelected is relabelled and hidden in single-selection
 * mode. Once the model is initialized, enum columns become italic text showing enum descriptions,
 * and other non-bool columns become filterable.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.Infrastructure;
using Syncfusion.Windows.Controls.Grid;
using System.Data;
using Solrotec.LossReserving.UI.Controls.Grid;
using System.Globalization;
using System.Windows.Data;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.Views
{
    [Export("SegmentSelector", typeof(System.Windows.Controls.UserControl))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class SegmentSelectorControl : UserControl
    {
        /// <summary>
        /// A one-way converter that reads a field from the bound record and then, optionally,
        /// passes it through another converter.
        /// </summary>
        private class RecordFieldAccessor : IValueConverter
        {
            public PropertyDescriptor PropertyDescriptor { get; set; }
            public IValueConverter NestedConverter { get; set; }
            #region Implementation of IValueConverter

            /// <summary>
            /// With no descriptor, the record itself goes to the nested converter, and that
            /// converter is always asked for a string whatever targetType was requested.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var propertyValue = GetValue(value);
                if (NestedConverter != null)
                {
                    return NestedConverter.Convert(propertyValue, typeof(string), parameter, culture);
                }
                return propertyValue;
            }

            private object GetValue(object value)
            {
                if (PropertyDescriptor == null)
                {
                    return value;
                }
                return PropertyDescriptor.GetValue(value);
            }

            /// <summary>
            /// This converter is for display only, so edits cannot be written back through it.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion
        }

        public SegmentSelectorControl()
        {
            this.InitializeComponent();
            SplitsGrid.Model.Initialized += SplitGridInitialized;
            SplitsGrid.Model.QueryVisibleColumnInfo += ModelOnQueryVisibleColumnInfo;
            this.SplitsGrid.Model.CellModels.Add("CheckBox", new Solrotec.LossReserving.UI.Controls.Grid.CheckBoxCellModel());
            SplitsGrid.ItemsSourceChanged += (s, e) =>
            {
                // The mode is read again on each source change; a DataContext without the
                // interface counts as multi-selection.
                var isSingleSelectionMode = (DataContext as ISupportMultipleChoiceSingleSelection)?.IsActive ?? false;
                var container = SplitsGrid.ItemsSource as ISelectableItemContainer;
                if (container != null && container.IsLazy)
                {
                    container.DoLazyAction();
                }
                if (container != null && isSingleSelectionMode)
                {
                    System.Windows.Data.CollectionViewSource.GetDefaultView(container)?.MoveCurrentTo(container.GetSelectedItem());
                }
            };
        }

        private void ModelOnQueryVisibleColumnInfo(object sender, Syncfusion.Windows.Controls.Grid.QueryVisibleColumnInfoArgs args)
        {
            var isSingleSelectionMode = (DataContext as ISupportMultipleChoiceSingleSelection)?.IsActive ?? false;
            // Only the IsSelected column is affected: it gets a readable header and is hidden
            // while single selection is active.
            if (string.Equals(args.VisibleColumn.MappingName, @"IsSelected"))
            {
                args.VisibleColumn.HeaderText = @"Load segment";
                args.VisibleColumn.IsHidden = isSingleSelectionMode;
            }
        }

        private void SplitGridInitialized(object sender, EventArgs e)
        {
            // The items source must implement ITypedList so each column's MappingName can be
            // looked up as a property descriptor.
            PropertyDescriptorCollection pds = (SplitsGrid.ItemsSource as ITypedList).GetItemProperties(null);
            foreach (var column in SplitsGrid.VisibleColumns)
            {
                // For example, an enum column shows its description as italic text, a bool column
                // is left unchanged, and a string or decimal column becomes filterable.
                if (column.ColumnType.IsEnum)
                {
                    column.ColumnStyle.CellType = @"TextBox";
                    column.ColumnStyle.Font.FontStyle = FontStyles.Italic;

                    column.ValueConverter = new RecordFieldAccessor {PropertyDescriptor = pds[column.MappingName], NestedConverter = new EnumDescriptionConverter()};
                }
                else if (column.ColumnType != typeof (bool))
                {
                    column.AllowFilter = true;
                }
            }
        }
    }
}
