/*
 * Code-behind for a confirmation window that the composition container creates, handing it the
 * view model through the constructor. A new window is made for each import. The view model is kept
 * only as the window's DataContext, so XAML bindings and the VM property read the same object.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for CustomConfirmationInteractionTemplate.xaml
    /// </summary>
    [Export("CustomConfirmationInteractionTemplate", typeof(Window))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class CustomConfirmationInteractionTemplate : Window
    {
        //constructor dependency injection
        [ImportingConstructor]
        public CustomConfirmationInteractionTemplate(CustomConfirmationInteractionTemplateVM viewModel)
        {
            // The XAML must be loaded before DataContext is assigned, so the bindings it declares
            // pick up the view model.
            InitializeComponent();
            VM = viewModel;
        }


        #region Properties

        /// <summary>
        /// Typed view of DataContext with no backing field. Reading it after something else has
        /// replaced DataContext with a different type throws an invalid cast.
        /// </summary>
        public Solrotec.LossReserving.UI.ViewModel.VM.CustomConfirmationInteractionTemplateVM VM
        {
            get { return (CustomConfirmationInteractionTemplateVM)DataContext; }
            set { DataContext = value; }
        }

        #endregion
    }
}
