/*
 * Shared base for the edit actions: it gives subclasses the associated element's DataContext as an
 * IEditableObject so they can start, cancel or commit an edit.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Interactivity;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    public abstract class EditActionBase : TriggerAction<FrameworkElement>
    {
        protected IEditableObject DataSource
        {
            get
            {
                // Read on every access, so a DataContext swapped after attachment is picked up;
                // any context that does not implement IEditableObject gives null.
                return this.AssociatedObject.DataContext as IEditableObject;
            }
        }
    }
}
