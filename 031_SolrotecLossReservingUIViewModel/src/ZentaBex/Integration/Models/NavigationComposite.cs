/*
 * A named composite laid out as a grid of Rows by Columns cells. The constructor starts Composites
 * as an empty list.
 */
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class NavigationComposite
    {
        public NavigationComposite()
        {
            Composites = new List<NavigationCompositeElement>();
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public int CompositeId { get; set; }

        public int Rows { get; set; }

        public int Columns { get; set; }

        public string Uid { get; set; }

        public List<NavigationCompositeElement> Composites { get; set; }
    }
}
