/*
 * A view part exported for the region named "TestRegion", with a new instance for each import; it
 * does nothing but load its XAML markup.
 */
using Solrotec.ReservePro.Navigation.ViewModel;
using Solrotec.Prism;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.ReservePro.Navigation.Test.View
{
    /// <summary>
    /// TestRegionComposition.xaml 的交互逻辑
    /// </summary>
    [ViewExport(RegionName = "TestRegion")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TestRegionComposition : UserControl
    {
        [ImportingConstructor]
        public TestRegionComposition()
        {
            InitializeComponent();
        }
    }
}
