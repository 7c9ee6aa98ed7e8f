/*
 * A settings dialog whose code-behind only loads its content defined in XAML.
 */
using Syncfusion.Windows.Shared;


namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class GeneralSettings
    {
        public GeneralSettings()
        {
            this.InitializeComponent();
        }
    }
}
