/*
 * Defines three directive items for a print sequence: one sets a value at a report level, one
 * advances a report level, and one bundles page setup, titles and print options. Each item can be
 * saved in two ways. One is through Serializer.Serialize with a key per property. The other is as
 * an XElement via ToXml, which a static FromXml reads back. The composite hands its XML work to
 * its three child items and reads them back by position, not by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Linq.Expressions;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public class PrintingSetPrintLevelValueItem : PrintingDirectiveItem, IPrintToXml
    {
        /// <summary>
        /// Report level that this directive sets, shown in Display and written as the PrintLevel
        /// attribute.
        /// </summary>
        private int _printLevel;
        private int _value;
        /// <summary>
        /// Text form of the value, kept apart from _value; neither setter updates the other.
        /// </summary>
        private string _valueAsString;

        /// <summary>
        /// Defaults give level 1 with value 1 and text "1", so Display reads "Set Report Level 1
        /// Value: 1".
        /// </summary>
        public PrintingSetPrintLevelValueItem()
        {
            _printLevel = 1;
            _value = 1;
            _valueAsString = "1";
        }

        public PrintingSetPrintLevelValueItem(int printLevel, int value, string valueAsString)
        {
            _printLevel = printLevel;
            _value = value;
            _valueAsString = valueAsString;
        }

        #region PrintingItem Overrides

        /// <summary>
        /// Built from _valueAsString, not the integer _value, so the text the user sees is whatever
        /// was stored as the string.
        /// </summary>
        public override string Display
        {
            get { return "Set Report Level " + _printLevel.ToString() + " Value: " + _valueAsString; }
        }

        public int PrintLevel
        {
            get { return _printLevel; }
            set { _printLevel = value; }
        }

        public int Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public string ValueAsString
        {
            get { return _valueAsString; }
            set { _valueAsString = value; }
        }

        #endregion

        public override bool IsDirective()
        {
            return true;
        }

        #region Serialization

        /// <summary>
        /// The same three calls run for saving and loading; isLoading is not read here. Each key is
        /// prefixed with the class name, which keeps it apart from the other items' keys.
        /// </summary>
        public override void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => PrintLevel, "PrintingSetPrintLevelValueItem_PrintLevel");
            s.Serialize(() => Value, "PrintingSetPrintLevelValueItem_Value");
            s.Serialize(() => ValueAsString, "PrintingSetPrintLevelValueItem_ValueAsString");
        }

        #endregion

        #region IPrintToXml Members

        public XElement ToXml()
        {
            XElement xItem = new XElement("SetPrintLevelValueItem");

            // XAttribute formats the ints as plain digits, which FromXml later parses with
            // int.Parse.
            xItem.Add(new XAttribute("PrintLevel", _printLevel));
            xItem.Add(new XAttribute("Value", _value));
            xItem.Add(new XAttribute("ValueAsString", _valueAsString));

            return xItem;
        }

        /// <summary>
        /// All three attributes are required: a missing one makes Attribute return null and .Value
        /// throw, and non-numeric text makes int.Parse throw FormatException. The element name
        /// itself is not checked.
        /// </summary>
        public static PrintingSetPrintLevelValueItem FromXml(XElement xe)
        {
            int printLevel = int.Parse(xe.Attribute("PrintLevel").Value);
            int value = int.Parse(xe.Attribute("Value").Value);
            string valueAsString = xe.Attribute("ValueAsString").Value;

            return new PrintingSetPrintLevelValueItem(printLevel, value, valueAsString);
        }

        #endregion

    }

    /// <summary>
    /// Directive that carries only a report level, used to move on to the next level.
    /// </summary>
    public class PrintingNextPrintLevelItem : PrintingDirectiveItem, IPrintToXml
    {
        private int _printLevel;

        public PrintingNextPrintLevelItem()
        {
            _printLevel = 1;
        }

        public PrintingNextPrintLevelItem(int printLevel)
        {
            _printLevel = printLevel;
        }

        #region PrintingDirectiveItem Overrides

        public override string Display
        {
            // For level 3 this gives "Next Report Level 3".
            get { return "Next Report Level " + _printLevel.ToString(); }
        }

        public int PrintLevel
        {
            get { return _printLevel; }
            set { _printLevel = value; }
        }

        #endregion

        public override bool IsDirective()
        {
            return true;
        }

        #region Serialization

        /// <summary>
        /// Only PrintLevel is stored, under a key prefixed with this class name.
        /// </summary>
        public override void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => PrintLevel, "PrintingNextPrintLevelItem_PrintLevel");
        }

        #endregion

        #region IPrintToXml Members

        public XElement ToXml()
        {
            XElement xItem = new XElement("NextPrintLevelItem");

            xItem.Add(new XAttribute("PrintLevel", _printLevel));

            return xItem;
        }

        /// <summary>
        /// Throws if the PrintLevel attribute is absent or not an integer.
        /// </summary>
        public static PrintingNextPrintLevelItem FromXml(XElement xe)
        {
            return new PrintingNextPrintLevelItem(int.Parse(xe.Attribute("PrintLevel").Value));
        }

        #endregion
    }

    /// <summary>
    /// Directive that groups the page setup, page titles and print options items and saves them
    /// together.
    /// </summary>
    public class PrintingPageSetupCompositeItem : PrintingDirectiveItem, IPrintToXml
    {
        private PrintingPageSetupItem _setupItem;
        private PrintingPageTitlesItem _titlesItem;
        private PrintingPrintOptionsItem _printOptionsItem;

        /// <summary>
        /// Fresh child items are created so the properties and ToXml have objects to work with from
        /// the start.
        /// </summary>
        public PrintingPageSetupCompositeItem()
        {
            _setupItem = new PrintingPageSetupItem();
            _titlesItem = new PrintingPageTitlesItem();
            _printOptionsItem = new PrintingPrintOptionsItem();
        }

        public PrintingPageSetupCompositeItem(
            PrintingPageSetupItem pageSetupItem, 
            PrintingPageTitlesItem pageTitlesItem,
            PrintingPrintOptionsItem printOptionsItem)
        {
            // References are stored as given; a null child makes ToXml throw when it calls that
            // child's ToXml.
            _setupItem = pageSetupItem;
            _titlesItem = pageTitlesItem;
            _printOptionsItem = printOptionsItem;
        }

        #region PrintingDirectiveItem Overrides

        public override string Display
        {
            get { return "Page Setup"; }
        }

        public PrintingPageSetupItem PageSetupItem
        {
            get { return _setupItem; }
            set { _setupItem = value; }
        }

        public PrintingPageTitlesItem PageTitlesItem
        {
            get { return _titlesItem; }
            set { _titlesItem = value; }
        }

        public PrintingPrintOptionsItem PrintOptionsItem
        {
            get { return _printOptionsItem; }
            set { _printOptionsItem = value; }
        }

        #endregion

        public override bool IsDirective()
        {
            return true;
        }

        #region Serialization

        public override void Serialize(Serializer s, bool isLoading)
        {
            // Each child item is passed to the serializer whole, under its own key.
            s.Serialize(() => PageSetupItem, "PrintingPageSetupCompositeItem_PageSetupItem");
            s.Serialize(() => PageTitlesItem, "PrintingPageSetupCompositeItem_PageTitlesItem");
            s.Serialize(() => PrintOptionsItem, "PrintingPageSetupCompositeItem_PrintOptionsItem");
        }

        #endregion

        #region IPrintToXml Members

        public XElement ToXml()
        {
            XElement xItem = new XElement("PrintingPageSetupCompositeItem");

            // Children are appended in a fixed order (setup, titles, options) that FromXml depends
            // on.
            xItem.Add(_setupItem.ToXml());
            xItem.Add(_titlesItem.ToXml());
            xItem.Add(_printOptionsItem.ToXml());

            return xItem;
        }

        /// <summary>
        /// Reads the child elements by position: index 0 is page setup, 1 is titles and 2 is
        /// options. A missing position falls back to a default item, so an element with one child
        /// gives a parsed setup plus default titles and options. Children past the third are
        /// ignored, and child names are never checked.
        /// </summary>
        public static PrintingPageSetupCompositeItem FromXml(XElement xe)
        {
            List<XElement> elements = xe.Elements().ToList();

            PrintingPageSetupItem pageSetupItem;
            XElement e = elements.ElementAtOrDefault(0);
            if (e != null)
                pageSetupItem = PrintingPageSetupItem.FromXml(e);
            else
                pageSetupItem = new PrintingPageSetupItem();

            PrintingPageTitlesItem pageTitlesItem;
            e = elements.ElementAtOrDefault(1);
            if (e != null)
                pageTitlesItem = PrintingPageTitlesItem.FromXml(e);
            else
                pageTitlesItem = new PrintingPageTitlesItem();

            PrintingPrintOptionsItem printOptionsItem;
            e = elements.ElementAtOrDefault(2);
            if (e != null)
                printOptionsItem = PrintingPrintOptionsItem.FromXml(e);
            else
                printOptionsItem = new PrintingPrintOptionsItem();

            return new PrintingPageSetupCompositeItem(pageSetupItem, pageTitlesItem, printOptionsItem);
        }

        #endregion
    }


}
