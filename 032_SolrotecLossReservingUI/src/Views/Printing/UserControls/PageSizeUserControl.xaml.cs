namespace Solrotec.LossReserving.UI.Views.Printing.UserControls
{
    /// <summary>
    /// Interaction logic for PageSizeUserControl.xaml: the page size, chosen from the view model's PageSizes (SelectedPageSize).
    /// </summary>
    public partial class PageSizeUserControl
    {
        public PageSizeUserControl()
        {
            InitializeComponent();
        }
    }
}
