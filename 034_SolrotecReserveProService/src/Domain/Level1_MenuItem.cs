/*
 * Holds a top-level menu entry: a name, a description and its list of second-level entries.
 */
using System.Collections.Generic;

namespace Solrotec.ReservePro.Service.Domain
{
    public class Level1_MenuItem
    {
        public string Level1_Name { get; set; }
        public string Level1_Desc { get; set; }
        public IList<Level2_MenuItem> Children { get; set; }
    }
}
