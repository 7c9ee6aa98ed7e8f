namespace Solrotec.LossReserving.UI.Views.Printing.UserControls
{
    /// <summary>
    /// Interaction logic for NextPageNumberUserControl.xaml: the number of the next page (the view model's NextPageNumberAsString, checked by it).
    /// </summary>
    public partial class NextPageNumberUserControl
    {
        public NextPageNumberUserControl()
        {
            InitializeComponent();
        }
    }
}
