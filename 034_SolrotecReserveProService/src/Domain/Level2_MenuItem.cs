/*
 * Holds a second-level menu entry: a name, a description and its list of third-level entries.
 */
using System.Collections.Generic;

namespace Solrotec.ReservePro.Service.Domain
{
    public class Level2_MenuItem
    {
        public string Level2_Name { get; set; }
        public string Level2_Desc { get; set; }
        public IList<Level3_MenuItem> Children { get; set; }
    }
}
