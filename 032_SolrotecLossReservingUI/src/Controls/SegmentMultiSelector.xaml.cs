/*
 * Exports a user control to MEF under the contract name "SegmentMultiSelector" with type
 * UserControl; the NonShared creation policy gives each import its own new instance rather than a
 * shared one.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// Interaction logic for SegmentMultiSelector
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("SegmentMultiSelector", typeof(UserControl))]
    public partial class SegmentMultiSelector : UserControl
    {
        public SegmentMultiSelector()
        {
            InitializeComponent();
        }

        #region Handlers

        private void SegmentsColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
        }

        #endregion Handlers
    }
}
