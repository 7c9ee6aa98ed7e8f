/*
 * Observable list of template choices that also exposes the shared Empty and Browse entries as
 * instance properties for binding.
 */
using System.Collections.ObjectModel;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public class TemplateCollection : ObservableCollection<TemplateListItem>
    {
        public TemplateListItem Empty
        {
            get { return TemplateListItem.Empty; }
        }

        public TemplateListItem Browse
        {
            get { return TemplateListItem.Browse; }
        }
    }
}
