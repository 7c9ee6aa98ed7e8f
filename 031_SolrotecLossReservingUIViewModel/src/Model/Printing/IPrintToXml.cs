/*
 * Lets an object render itself as a LINQ to XML XElement.
 */
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public interface IPrintToXml
    {
        XElement ToXml();
    }
}
