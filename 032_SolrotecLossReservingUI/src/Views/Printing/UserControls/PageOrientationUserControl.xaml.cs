namespace Solrotec.LossReserving.UI.Views.Printing.UserControls
{
    /// <summary>
    /// Interaction logic for PageOrientationUserControl.xaml: portrait or landscape (the view model's IsPortrait and IsLandscape).
    /// </summary>
    public partial class PageOrientationUserControl
    {
        public PageOrientationUserControl()
        {
            InitializeComponent();
        }
    }
}
