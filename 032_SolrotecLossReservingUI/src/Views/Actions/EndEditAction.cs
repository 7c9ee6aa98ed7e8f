/*
 * Calls EndEdit on the associated element's data context to commit pending changes, and does
 * nothing when that context is not an IEditableObject.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    public class EndEditAction : EditActionBase
    {
        protected override void Invoke(object parameter)
        {
            if (this.DataSource != null)
            {
                this.DataSource.EndEdit();
            }
        }
    }
}
