/*
 * Wraps a Margin as a printing directive, giving it a display string and conversion to and from a
 * PageMarginItem XML element that nests the margin's own XML as its child.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public class PrintingPageMarginItem : PrintingDirectiveItem, IPrintToXml, ISpecialSerializer
    {
        private Margin _margin;

        public PrintingPageMarginItem()
        {
            _margin = new Margin();
        }

        /// <summary>
        /// Copies the four values into a freshly created Margin rather than keeping an object
        /// supplied by the caller.
        /// </summary>
        public PrintingPageMarginItem(double left, double top, double right, double bottom)
        {
            _margin = new Margin();
            _margin.Left = left;
            _margin.Top = top;
            _margin.Right = right;
            _margin.Bottom = bottom;
        }

        public override string Display => "Page Margin: " + _margin.Display;

        public Margin Margin
        {
            get { return _margin; }
            set { _margin = value; }
        }

        public override bool IsDirective()
        {
            return (true);
        }

        public override void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => _margin, "PrintingPageMarginItem_Margin");
        }

        public XElement ToXml()
        {
            var pmi = new XElement("PageMarginItem");
            // The margin's XML becomes the single child element, which FromXml later reads back as
            // the first child.
            pmi.Add(_margin.ToXml());

            return pmi;
        }

        public static PrintingPageMarginItem FromXml(XElement xe)
        {
            // The margin is read from the first child element only; any other children are
            // ignored.
            var modelXe = xe.Elements().FirstOrDefault();
            if (modelXe != null)
            {
                var margin = Margin.FromXml(modelXe);
                var pageMargin = new PrintingPageMarginItem(margin.Left, margin.Top, margin.Right, margin.Bottom);
                return pageMargin;
            }

            // With no child element at all, the item falls back to a default Margin's four values.
            var defaultMargin = new Margin();
            return new PrintingPageMarginItem(defaultMargin.Left, defaultMargin.Top, defaultMargin.Right, defaultMargin.Bottom);
        }
    }
}
