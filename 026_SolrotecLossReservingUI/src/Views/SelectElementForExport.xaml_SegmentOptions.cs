/*
 * Code-behind for an export-dialog panel of segment options. It is exported by name, and each
 * import gets a new instance.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;


namespace Solrotec.LossReserving.UI.Views
{
    
    [Export("SelectElementForExport_SegmentOptions")]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class SelectElementForExport_SegmentOptions : UserControl
    {
        public SelectElementForExport_SegmentOptions()
        {
            InitializeComponent();
        }
    }
}
