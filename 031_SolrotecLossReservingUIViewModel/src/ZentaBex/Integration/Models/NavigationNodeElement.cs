/*
 * One node in the navigation tree, which is built by nesting nodes through Children. It also
 * carries display and state flags: visibility, selection, expansion, system and editable markers,
 * plus a license context.
 */
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class NavigationNodeElement
    {
        public NavigationNodeElement()
        {
            Children = new List<NavigationNodeElement>();
        }

        public string Name { get; set; }

        public int Id { get; set; }

        public string NodeType { get; set; }

        /// <summary>
        /// Has no setter and is created in the constructor, so it is never null; add or remove
        /// children on this list.
        /// </summary>
        public List<NavigationNodeElement> Children { get; }

        public bool IsContextVisible { get; set; }

        public bool IsSystemLink { get; set; }

        public string LicenseContext { get; set; }

        public bool IsSelected { get; set; }

        public bool IsExpanded { get; set; }

        public bool IsSystemNode { get; set; }

        public bool IsEditable { get; set; }
    }
}
