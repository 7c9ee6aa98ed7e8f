/*
 * A user control exported as IFloatingControl under four contract names, so a request for any of
 * those names gets it, and each request gets a new instance.
 */
using Solrotec.LossReserving.UI.Common;
using Solrotec.ReservePro.Navigation.ViewModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.ReservePro.Navigation.Test.View
{
    /// <summary>
    /// TestUserControl.xaml 的交互逻辑
    /// </summary>
    [Export("123", typeof(IFloatingControl))]
    [Export("456", typeof(IFloatingControl))]
    [Export("301001098", typeof(IFloatingControl))]
    [Export("301001095", typeof(IFloatingControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TestUserControl : UserControl, IFloatingControl
    {
        public TestUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A plain auto-property with no change notification, so bindings do not see later changes.
        /// </summary>
        public object Title { get; set; }
    }
}
