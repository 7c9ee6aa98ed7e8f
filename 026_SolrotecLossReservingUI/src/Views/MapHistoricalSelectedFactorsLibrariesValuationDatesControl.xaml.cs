/*
 * Control listing prior analysis factor selections so the user can enter the valuation month and
 * year for each. The constructor sets the instruction text in code, splitting it over two lines
 * with the platform newline.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Views
{
    [Export("MapHistoricalSelectedFactorsLibrariesValuationDatesControl", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MapHistoricalSelectedFactorsLibrariesValuationDatesControl : UserControl
    {
        public MapHistoricalSelectedFactorsLibrariesValuationDatesControl()
        {
            InitializeComponent();

            MessageTextBlock.Text =
                "The following prior analysis factor selections were found." + Environment.NewLine + "Please update the month and year for the corresponding valuation date for each entry below.";
        }
    }
}
