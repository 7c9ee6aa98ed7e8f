using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.ViewModel;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// The strip under the ribbon (of the shell and of the table library) that shows the open
    /// project's file and the enterprise workspace, read from the program's ProjectController.
    /// </summary>
    public partial class ProjectInformationBar : UserControl
    {
        public ProjectInformationBar()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Outside the program (no service locator yet) the bar stays empty.
            if (ServiceLocator.IsLocationProviderSet)
            {
                InformationPanel.DataContext = ServiceLocator.Current.GetInstance<ProjectController>();
            }
        }
    }
}
