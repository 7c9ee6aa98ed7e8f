/*
 * Each import gets its own instance of this view, which builds its XAML and then gives its types
 * grid a check-box cell type.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Views
{
    [Export("DataTypesView", typeof(System.Windows.Controls.UserControl))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class DataTypesView : UserControl
    {
        public DataTypesView()
        {
            this.InitializeComponent();
            // This must follow InitializeComponent, which is what creates TypesGrid.
            this.TypesGrid.Model.CellModels.Add("CheckBox", new Solrotec.LossReserving.UI.Controls.Grid.CheckBoxCellModel());
        }
    }
}
