namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// The default model selections of the project settings (ProjectSettings.xaml).
    /// </summary>
    public partial class DefaultModelSelectionsUserControl
    {
        public DefaultModelSelectionsUserControl()
        {
            InitializeComponent();
        }
    }
}
