namespace Solrotec.LossReserving.UI.Views.Printing.UserControls
{
    /// <summary>
    /// Interaction logic for NextPrintLevelValueUserControl.xaml: the print level and the value it numbers on from (the view model's PrintLevels, SelectedPrintLevel, NextValueAsString and Preview).
    /// </summary>
    public partial class NextPrintLevelValueUserControl
    {
        public NextPrintLevelValueUserControl()
        {
            InitializeComponent();
        }
    }
}
