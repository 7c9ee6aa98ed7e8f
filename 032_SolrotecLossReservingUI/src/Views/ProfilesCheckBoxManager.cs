/*
 * Attached property that links a CheckBox to a GridDataControl so that clicking the box changes a
 * filter on the grid's partition model. Setting the property on a CheckBox adds a Click handler.
 * On each click the handler reads the attached grid and asks FilterManager for the grid's current
 * filter column. It then passes that column's MappingName, the box's content text and its checked
 * state to the DataPartitionModel found in the grid's DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.Views.Behaviors;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using Syncfusion.Windows.Controls.Grid;

namespace Solrotec.LossReserving.UI.Views
{
    internal static class ProfilesCheckBoxManager
    {
        public static readonly DependencyProperty AttachToGridProperty =
        DependencyProperty.RegisterAttached("AttachToGrid",
                                 typeof(GridDataControl),
                                 typeof(ProfilesCheckBoxManager),
                                 new PropertyMetadata(OnAttachToGridChanged));

        public static void SetAttachToGrid(DependencyObject o, GridDataControl value)
        { o.SetValue(ProfilesCheckBoxManager.AttachToGridProperty, value); }
        public static GridDataControl GetAttachToGrid(DependencyObject o)
        { return (GridDataControl)o.GetValue(ProfilesCheckBoxManager.AttachToGridProperty); }

        private static void OnAttachToGridChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Objects that are not CheckBoxes are ignored. The grid is read again on every click
            // rather than taken from e.NewValue, so the latest attached value is used; a missing
            // grid, column or model makes the click do nothing.
            if (d is CheckBox cb)
            {
                cb.Click += (s, ev) =>
                {
                    GridDataControl gridDataControl = GetAttachToGrid(d);
                    if (gridDataControl != null)
                    {
                        GridDataVisibleColumn dataColumn = FilterManager.GetCurrentFilterColumn(gridDataControl);
                        if (dataColumn != null)
                        {
                            string strBinding = dataColumn.MappingName;

                            DataPartitionModel dataPartitionModel = gridDataControl.DataContext as DataPartitionModel;
                            if (dataPartitionModel != null)
                            {
                                SetFilter(dataPartitionModel, strBinding, cb.Content.ToString(), cb.IsChecked.Value);
                            }
                        }
                    }
                };
            }
        }

        private static void SetFilter(DataPartitionModel model, string fieldName, string fieldValue, bool isChecked)
        {
            // The "(Select All)" entry is sent to the model as the wildcard "*"; any other content
            // is passed through unchanged.
            if (fieldValue == "(Select All)")
            {
                fieldValue = "*";
            }
            model.SetFilter(fieldName, fieldValue, isChecked);
        }
    }
}
