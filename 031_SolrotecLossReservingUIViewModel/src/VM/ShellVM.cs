/*
 * Shell view model shared through MEF. The Shared policy and the three Export contracts make one
 * instance answer imports of IInteractionService, IShellVM and ShellVM alike. It creates a single
 * interaction request at construction and keeps the preview-pane flag as a WPF dependency
 * property, so bindings update without manual notification.
 */
using System.ComponentModel.Composition;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    [Export(typeof(Belnevan.Client.Common.Interaction.IInteractionService))]
    [Export(typeof(Solrotec.LossReserving.UI.Common.IShellVM))]
    [Export(typeof(ShellVM))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ShellVM : DependencyObject, Belnevan.Client.Common.Interaction.IInteractionService, Solrotec.LossReserving.UI.Common.IShellVM
    {
        private Belnevan.Client.Common.Interaction.NovusInteractionRequest<System.Object> _NovusInteractionRequest;

        /// <summary>
        /// The registered default is false, so the pane starts uncollapsed. As a DependencyObject,
        /// this instance must be read and written on the thread that created it.
        /// </summary>
        public static readonly DependencyProperty IsPreviewPaneCollapsedProperty =
            DependencyProperty.Register("IsPreviewPaneCollapsed", typeof(bool), typeof(ShellVM), new PropertyMetadata(false));
        
        /* Constructors */
        
        [ImportingConstructor]
        public ShellVM()
        {
            this._NovusInteractionRequest = new Belnevan.Client.Common.Interaction.NovusInteractionRequest<object>();
        }

        /* Properties */

        public Belnevan.Client.Common.Interaction.NovusInteractionRequest<System.Object> NovusInteractionRequest
        {
            get
            {
                return this._NovusInteractionRequest;
            }
        }

        public bool IsPreviewPaneCollapsed
        {
            get { return (bool)GetValue(IsPreviewPaneCollapsedProperty); }
            set { SetValue(IsPreviewPaneCollapsedProperty, value); }
        }

        /// <summary>
        /// MEF fills this after the constructor has run, so it is still null inside the
        /// constructor.
        /// </summary>
        [Import]
        public ProjectController ProjectController { get; set; }
    }
}
