// Stand-in for Syncfusion's pivot schema designer (Syncfusion.Windows.Controls.PivotSchemaDesigner,
// not served): a plain control tied to a pivot grid, with the field a user drags.
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.Controls.PivotGrid;

namespace Syncfusion.Windows.Controls.PivotSchemaDesigner
{
    public class PivotSchemaDesigner : Control
    {
        public static readonly DependencyProperty PivotControlProperty = DependencyProperty.Register(
            "PivotControl", typeof(PivotGridControl), typeof(PivotSchemaDesigner), new PropertyMetadata(null));

        /// <summary>The pivot grid whose layout the designer edits.</summary>
        public PivotGridControl PivotControl
        {
            get { return (PivotGridControl)GetValue(PivotControlProperty); }
            set { SetValue(PivotControlProperty, value); }
        }

        /// <summary>The designer's "defer layout update" switch.</summary>
        public CheckBox DeferLayoutUpdateCheckBox { get; } = new CheckBox { Content = "Defer Layout Update" };
    }

    /// <summary>A field dragged in the designer.</summary>
    public class PivotTableField
    {
        public string FieldHeader { get; set; }

        public string FieldMappingName { get; set; }
    }
}
