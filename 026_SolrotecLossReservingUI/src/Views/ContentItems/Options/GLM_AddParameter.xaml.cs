using System.Windows;

namespace Solrotec.LossReserving.UI.Views.ContentItems.Options
{
    /// <summary>
    /// The dialog of a residual plot's New button: OK confirms the parameter (DialogResult true),
    /// Cancel or closing drops it.
    /// </summary>
    public partial class GLM_AddParameter : Window
    {
        public GLM_AddParameter()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
