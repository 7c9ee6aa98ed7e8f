/*
 * Bundles an object view model, its formula builder and display flags for a view to bind to. The
 * second constructor takes the object and the builder from a UserInputDefinitionVM and copies five
 * of its flags. ShowUltimateOption is not among them and stays false unless set afterwards.
 */
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class UdoDataContext
    {
        public DependencyObject ObjectVM { get; private set; }
        public FormulaBuilderVM FormulaBuilder { get; private set; }

        public bool ShowArrayType { get; set; }
        public bool ShowCurrencyOption { get; set; }
        public bool CanChangeId { get; set; }
        public bool ShowFactorsOption { get; set; }
        public bool IsFormulaOptional { get; set; }
        public bool ShowUltimateOption { get; set; }

        /// <summary>
        /// All flags start false here; callers set them through the public setters.
        /// </summary>
        public UdoDataContext(DependencyObject objectVm, FormulaBuilderVM formulaBuilder)
        {
            this.ObjectVM = objectVm;
            this.FormulaBuilder = formulaBuilder;
        }

        public UdoDataContext(UserInputDefinitionVM inputDefVm) : this(inputDefVm, inputDefVm.FormulaBuilder)
        {
            this.ShowArrayType = inputDefVm.ShowArrayType;
            this.ShowCurrencyOption = inputDefVm.ShowCurrencyOption;
            this.CanChangeId = inputDefVm.CanChangeId;
            this.ShowFactorsOption = inputDefVm.ShowFactorsOption;
            this.IsFormulaOptional = inputDefVm.IsFormulaOptional;
        }
    }
}
