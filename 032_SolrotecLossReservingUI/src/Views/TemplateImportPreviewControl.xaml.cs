/*
 * Preview control exported under two contract names, whose measured height is capped at 85% of the
 * primary screen height.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for TemplateImportPreviewControl.xaml
    /// </summary>
    [Export("BatchTableOperationErrors", typeof(UserControl))]
    [Export("TemplateImportPreview", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TemplateImportPreviewControl
    {
        public TemplateImportPreviewControl()
        {
            InitializeComponent();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var maxHeight = SystemParameters.PrimaryScreenHeight * .85;
            // For example, on a 1080-pixel screen the cap is 918, so a height constraint of 1000
            // is measured as 918 while 800 passes unchanged.
            return constraint.Height <= maxHeight ? base.MeasureOverride(constraint) : base.MeasureOverride(new Size(constraint.Width, maxHeight));
        }
    }
}
