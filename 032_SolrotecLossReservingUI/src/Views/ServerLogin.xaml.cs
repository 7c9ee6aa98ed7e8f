/*
 * Login window code-behind that loads its XAML and sets a newly created ServerLoginVM as its data
 * context, so its bindings resolve against that view model.
 */
using System.Windows;
using Solrotec.LossReserving.UI.ViewModel;
namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for ServerLogin.xaml
    /// </summary>
    public partial class ServerLogin : Window
    {
        public ServerLogin()
        {
            this.InitializeComponent();
            DataContext = new ServerLoginVM();
            
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

    }
}
