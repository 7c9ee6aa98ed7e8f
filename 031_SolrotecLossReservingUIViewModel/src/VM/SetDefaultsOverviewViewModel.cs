/*
 * Generic base for defaults-overview dialogs that act on a selected set of items. The Edit and
 * Clear commands take the selection as a sequence of objects and share one CanExecute check, which
 * in this base always allows execution. Subclasses override these hooks to supply real editing and
 * selection rules. Three interaction requests let the view raise edit, segment-picking and
 * completion dialogs.
 */
using Prirebex.ViewModel;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class SetDefaultsOverviewViewModel<T> : ProjectDialogViewModel
    {
        private DelegateCommand<IEnumerable<object>> _editCommand;
        private DelegateCommand<IEnumerable<object>> _clearCommand;

        public ICommand EditCommand => _editCommand;
        public ICommand ClearCommand => _clearCommand;

        public InteractionRequest<Confirmation> EditRequest { get; }
        public InteractionRequest<Confirmation> PickSegmentsRequest { get; }
        public InteractionRequest<Notification> LoadCompletedMessage { get; private set; }

        protected SetDefaultsOverviewViewModel()
        {
            OkButtonContent = "Ok";

            _editCommand = new DelegateCommand<IEnumerable<object>>(EditSelected, HasSelected);
            _clearCommand = new DelegateCommand<IEnumerable<object>>(ClearSelected, HasSelected);

            EditRequest = new InteractionRequest<Confirmation>();
            PickSegmentsRequest = new InteractionRequest<Confirmation>();
            LoadCompletedMessage = new InteractionRequest<Notification>();
        }

        protected virtual bool HasSelected(IEnumerable<object> ctx)
        {
            return true;
        }

        protected virtual void EditSelected(IEnumerable<object> selector)
        { }

        protected virtual void ClearSelected(IEnumerable<object> selector)
        {
            // ToList snapshots the selection first, so the loop runs over a fixed copy even if
            // clearing changes the source. Items that do not implement IClearable are skipped.
            foreach (var item in selector.ToList().OfType<IClearable>())
            {
                item.Clear();
            }
        }

        public override object ExtensionCommandContent => "Apply";
    }
}
