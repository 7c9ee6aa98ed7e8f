/*
 * Holds a page orientation as a printing directive. It is serialized under one fixed key and
 * written to XML as the enum's integer value in the PageOrientation attribute of a
 * PageOrientationItem element.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public class PrintingPageOrientationItem : PrintingDirectiveItem, IPrintToXml, ISpecialSerializer
    {
        private PageOrientation _pageOrientation;

        public PrintingPageOrientationItem()
        {
            // A new item defaults to Landscape.
            _pageOrientation = PageOrientation.Landscape;
        }

        public PrintingPageOrientationItem(PageOrientation pageOrientation)
        {
            _pageOrientation = pageOrientation;
        }

        public override string Display => "Page Orientation: " + _pageOrientation.ToString();

        public PageOrientation Orientation
        {
            get { return _pageOrientation; }
            set { _pageOrientation = value; }
        }

        public override bool IsDirective()
        {
            return (true);
        }

        public bool IsLandscape()
        {
            return Orientation == PageOrientation.Landscape;
        }

        public bool IsPortrait()
        {
            return Orientation == PageOrientation.Portrait;
        }

        public override void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => _pageOrientation, "PrintingPageOrientationItem_PageOrientation");
        }

        public XElement ToXml()
        {
            var poi = new XElement("PageOrientationItem");
            // Stored as an integer, so renumbering PageOrientation would change the meaning of XML
            // that has already been written.
            var pageOrientation = (int)Orientation;
            poi.Add(new XAttribute("PageOrientation", pageOrientation));

            return poi;
        }

        public static PrintingPageOrientationItem FromXml(XElement xe)
        {
            // A missing PageOrientation attribute fails with a null reference, and non-numeric
            // text makes int.Parse throw. An unrecognised integer is cast without any check.
            var pageOrientation = new PrintingPageOrientationItem((PageOrientation)int.Parse(xe.Attribute("PageOrientation").Value));

            return pageOrientation;
        }
    }
}
