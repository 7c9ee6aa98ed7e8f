namespace Solrotec.LossReserving.UI.Views.Printing.UserControls
{
    /// <summary>
    /// Interaction logic for DisplayOptionsControl.xaml: the print options of tables (the view model's display flags; the array formats and the summary-report weights are each one choice).
    /// </summary>
    public partial class DisplayOptionsControl
    {
        public DisplayOptionsControl()
        {
            InitializeComponent();
        }
    }
}
