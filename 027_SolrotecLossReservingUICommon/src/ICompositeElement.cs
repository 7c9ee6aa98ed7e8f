using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// One placement in a composite view: the object it shows (Token) and the grid cell of its
    /// top-left corner.
    /// </summary>
    public interface ICompositeElement
    {
        Token Token { get; set; }
        int Row { get; set; }
        int Column { get; set; }
    }
}
