/*
 * Window exported through MEF as a new instance per import, taking its injected view model as the
 * DataContext that its XAML binds to.
 */
using Solrotec.LossReserving.UI.ViewModel.VM;
using System.ComponentModel.Composition;
using System.Windows;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for CustomNotificationInteractionTemplate.xaml
    /// </summary>
    [Export("CustomNotificationInteractionTemplate", typeof(Window))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CustomNotificationInteractionTemplate : Window
    {
        public CustomNotificationInteractionTemplateVM VM
        {
            // The cast throws if DataContext holds some other type.
            get { return (CustomNotificationInteractionTemplateVM)DataContext; }
            set { DataContext = value; }
        }

        [ImportingConstructor]
        public CustomNotificationInteractionTemplate(CustomNotificationInteractionTemplateVM viewModel)
        {
            InitializeComponent();
            // Stored in DataContext, so XAML bindings resolve against this view model.
            this.VM = viewModel;
        }
        
    }
}
