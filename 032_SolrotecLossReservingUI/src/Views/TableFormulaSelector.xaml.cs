/*
 * User control exported to MEF as "TableCalculationRuleSelector", a contract name that differs
 * from the class name, with a new instance created for each import.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for TableFormulaSelector.xaml
    /// </summary>
    [Export("TableCalculationRuleSelector", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TableFormulaSelector
    {
        public TableFormulaSelector()
        {
            InitializeComponent();
        }
    }
}
