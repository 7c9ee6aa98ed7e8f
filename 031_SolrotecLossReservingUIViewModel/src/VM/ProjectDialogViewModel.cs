/*
 * Base for dialogs tied to a project: setting the ProjectVM dependency property triggers the
 * overridable Initialize hook, and the project controller is fetched from the service locator when
 * the dialog is constructed.
 */
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Infrastructure;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class ProjectDialogViewModel : DialogViewModel
    {
        public ProjectViewModel ProjectVM
        {
            get { return (ProjectViewModel)GetValue(ProjectVMProperty); }
            set { SetValue(ProjectVMProperty, value); }
        }

        public static readonly DependencyProperty ProjectVMProperty =
            DependencyProperty.Register("ProjectVM", typeof(ProjectViewModel), typeof(ProjectDialogViewModel),
                new PropertyMetadata(null));

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Other property changes go only to the base handler. Initialize runs after the base
            // has processed the change.
            if (e.Property == ProjectVMProperty)
                Initialize();
        }

        protected virtual void Initialize()
        { }

        public ProjectController ProjectController { get; } = ServiceLocator.Current.GetInstance<ProjectController>();
    }
}
