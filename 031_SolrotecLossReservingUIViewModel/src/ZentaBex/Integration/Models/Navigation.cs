/*
 * Joins the navigation tree root with a list of composites; Composites starts out null.
 */
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class Navigation
    {
        public NavigationNodeElement NavigationTree { get; set; }

        public List<NavigationComposite> Composites { get; set; }
    }
}
