/*
 * Holds a page size name as a printing directive. It is serialized under one fixed key and written
 * to and read from the PageSize attribute of a PageSizeItem element.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public class PrintingPageSizeItem : PrintingDirectiveItem, IPrintToXml, ISpecialSerializer
    {
        private string _pageSize;

        public PrintingPageSizeItem()
        {
            // Defaults to an empty size name, which Display shows as the prefix alone.
            _pageSize = string.Empty;
        }

        public PrintingPageSizeItem(string pageSize)
        {
            _pageSize = pageSize;
        }

        public override string Display => "Page Size: " + _pageSize;

        public string Size
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        public override bool IsDirective()
        {
            return (true);
        }

        public override void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => _pageSize, "PrintingPageSizeItem_PageSize");
        }

        public XElement ToXml()
        {
            var psi = new XElement("PageSizeItem");
            psi.Add(new XAttribute("PageSize", _pageSize));

            return psi;
        }

        public static PrintingPageSizeItem FromXml(XElement xe)
        {
            // The attribute is required; reading it when it is absent fails with a null reference.
            var pageSize = new PrintingPageSizeItem(xe.Attribute("PageSize").Value);
            return pageSize;
        }
    }
}
