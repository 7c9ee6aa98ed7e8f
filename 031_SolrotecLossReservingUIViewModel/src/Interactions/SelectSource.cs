/*
 * Prism confirmation payload offering table references to choose from. The constructor copies the
 * given list, so later changes to the caller's list do not show here; a null list makes the
 * constructor throw.
 */
using System.Collections.Generic;

using Prirebex.Model.Interface;
using Prism.Interactivity.InteractionRequest;

namespace Solrotec.LossReserving.UI.ViewModel.Interactions
{
    public class SelectSource : Confirmation
    {
        private readonly List<ITableReference> _sources;

        private ITableReference _selected;

        public List<ITableReference> Sources
        {
            get
            {
                return _sources;
            }
        }

        public SelectSource(IList<ITableReference> sources)
        {
            _sources = new List<ITableReference>(sources);
        }

        public ITableReference SelectedSource
        {
            get
            {
                // With nothing selected, or after null is set, the first source is returned; with
                // an empty list this throws ArgumentOutOfRangeException.
                return _selected ?? _sources[0];
            }

            set
            {
                _selected = value;
            }
        }

        public bool Handled { get; set; }
    }
}
