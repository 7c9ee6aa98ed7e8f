/*
 * Holds a third-level menu entry, which is a leaf, with a name and a description.
 */
namespace Solrotec.ReservePro.Service.Domain
{
    public class Level3_MenuItem
    {
        public string Level3_Name { get; set; }
        public string Level3_Desc { get; set; }
    }
}
