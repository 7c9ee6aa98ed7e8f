/*
 * Describes a named composite view laid out as Rows by Cols, holding a list of elements.
 */
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.Common
{
    public interface ICompositeView
    {
        string Id { get; }
        string Name { get; set; }
        int Rows { get; set; }
        int Cols { get; set; }
        IList<ICompositeElement> Views { get; set; }
    }
}
