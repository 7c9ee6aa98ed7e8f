/*
 * User control exported to MEF as "LongMessageTextBox", with one new instance per import; its
 * constructor only loads the XAML-defined content.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using ServiceLocator = CommonServiceLocator.ServiceLocator;

namespace Solrotec.LossReserving.UI.Views
{
    [Export("LongMessageTextBox", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class LongMessageTextBox
    {
        public LongMessageTextBox()
        {
            InitializeComponent();
        }
    }
}
