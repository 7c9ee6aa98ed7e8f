/*
 * Dialog view model exposing a single string Note, backed by a dependency property so bindings see
 * its changes.
 */
namespace Prirebex.ViewModel
{
    using System.Reactive;
    using System.Windows;
    using Solrotec.LossReserving.UI.Common;
    using Solrotec.LossReserving.UI.Infrastructure;

    public class CellNoteViewModel : DialogViewModel
    {

        public string Note
        {
            get
            {
                return (string)this.GetValue(NoteProperty);
            }
            set
            {
                this.SetValue(NoteProperty, value);
            }
        }

        /// <summary>
        /// Registered with CellNoteViewModel as owner and a null default; it is read and written
        /// through the Note wrapper.
        /// </summary>
        public static readonly DependencyProperty NoteProperty =
            DependencyProperty.Register("NoteProperty", typeof(string), typeof(CellNoteViewModel), new PropertyMetadata(default(string)));
    }
}
