/*
 * Stands for a page break in the list of printing directives. It holds no data, so its XML form is
 * an empty PageBreakItem element, and FromXml returns a new instance.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    using System.Xml.Linq;
    using Belnevan.Client.Common;

    public class PrintingPageBreakItem : PrintingDirectiveItem, IPrintToXml, ISpecialSerializer
    {
        public PrintingPageBreakItem()
        {
        }

        #region Properties

        public override string Display
        {
            get { return "Skip Page"; }
        }

        #endregion
        #region Public Methods

        public override bool IsDirective()
        {
            return true;
        }

        public XElement ToXml()
        {
            var el = new XElement("PageBreakItem");

            return el;
        }

        /// <summary>
        /// Nothing is read from xe; the element only marks where the break sits.
        /// </summary>
        public static PrintingPageBreakItem FromXml(XElement xe)
        {
            var item = new PrintingPageBreakItem();

            return item;
        }

        #endregion
    }
}
