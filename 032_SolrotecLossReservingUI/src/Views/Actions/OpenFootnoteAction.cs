using Prirebex.ViewModel.Interactions;
using Prism.Interactivity.InteractionRequest;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using System.Windows;
using System.Windows.Interactivity;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    /// <summary>
    /// Opens the Footnote window for a table view model's OpenFootnote request and, on OK, copies
    /// the footnote and its all-segments choice back into the request.
    /// </summary>
    public class OpenFootnoteAction : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            // The Handled flag stops a second copy of this action, bound to the same request, from
            // opening another window.
            var args = (OpenFootnote)((InteractionRequestedEventArgs)parameter).Context;

            if (args.Handled)
                return;

            var vm = new FootnoteViewModel(args.IsGlobal, args.References) { Footnote = args.Footnote };
            var view = new Footnote(vm) { Owner = Window.GetWindow(AssociatedObject) };
            if (view.ShowDialog() == true)
            {
                args.Footnote = vm.Footnote;
                args.IsGlobal = vm.ApplyToAllSegments;
                args.Confirmed = true;
            }
            args.Handled = true;
        }
    }
}
