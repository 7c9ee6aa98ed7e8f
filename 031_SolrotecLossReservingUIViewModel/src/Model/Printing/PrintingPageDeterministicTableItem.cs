/*
 * Describes a table entry on a printed page and round-trips it through XML: ToXml writes RPID and
 * Title as attributes of a DeterministicTableItem element, and FromXml reads them back into a new
 * item.
 */
using System;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing {
  public class PrintingPageDeterministicTableItem : PrintingPageDeterministicItem, IPrintToXml {
    public PrintingPageDeterministicTableItem() : base(-1, string.Empty) {
    }
    public PrintingPageDeterministicTableItem(int rpid, string title) : base(rpid, title) {
    }



    public override string Display => Title;

    public override bool IsTable() {
      return true;
    }

    public XElement ToXml() {
      XElement xe = new XElement("DeterministicTableItem");
      xe.Add(new XAttribute("RPID", RPID));
      // A null Title is written as an empty string, so FromXml returns "" rather than null.
      xe.Add(new XAttribute("Title", Title ?? String.Empty));
      return xe;
    }

    public static PrintingPageDeterministicTableItem FromXml(XElement xe) {
      // A missing attribute makes .Value throw, and Int32.Parse throws on a non-integer RPID.
      int rpid = Int32.Parse(xe.Attribute("RPID").Value);
      string title = xe.Attribute("Title").Value;
      PrintingPageDeterministicTableItem item = new PrintingPageDeterministicTableItem(rpid, title);
      return item;
    }
  }
}
