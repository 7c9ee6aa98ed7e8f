namespace Solrotec.LossReserving.UI.Views.Printing.UserControls
{
    /// <summary>
    /// Interaction logic for PageMarginsUserControl.xaml: the four page margins (the view model's Left, Top, Right and Bottom).
    /// </summary>
    public partial class PageMarginsUserControl
    {
        public PageMarginsUserControl()
        {
            InitializeComponent();
        }
    }
}
