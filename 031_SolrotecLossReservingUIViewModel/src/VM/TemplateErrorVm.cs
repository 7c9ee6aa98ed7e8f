/*
 * Wraps the errors of a TemplateException as a dialog view model that can be enumerated and shown
 * as text. The errors are copied into a list at construction. ToString builds one line per error,
 * with type, name and message separated by spaces, on its first call and returns the cached text
 * after that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.Templates;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class TemplateErrorVm : DialogViewModel, IEnumerable<TemplateError>
    {
        public TemplateErrorVm(TemplateException ex)
        {
            errors = new List<TemplateError>(ex.Errors);
            lazyString = new Lazy<string>(PrintOut);
        }

        IList<TemplateError> errors;
        Lazy<string> lazyString;

        string PrintOut()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var i in errors)
            {
                // Each line ends with a bare newline character whatever the platform.
                sb.AppendFormat("{0} {1} {2}\n", i.DataObjectType, i.Name, i.Error);
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            return lazyString.Value;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<TemplateError> GetEnumerator()
        {
            return errors.GetEnumerator();
        }
    }
}
