/*
 * A printing directive holding the ordered list of PrintingLevel entries for report numbering. A
 * new item starts with the single default level, and the copy constructor copies each level into a
 * new object. Both persistence paths write a level count followed by the levels in list order.
 * Loading through Serialize always ends with at least one level, while FromXml can yield an empty
 * list when the stored count is 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public class PrintingPagePrintLevelItem : PrintingDirectiveItem, IPrintToXml
    {
        #region Constructors
        public PrintingPagePrintLevelItem()
            : base()
        {
            PrintingLevels = new List<PrintingLevel> {PrintingLevel.DefaultPrintingLevel()};
        }
        /// <summary>
        /// Each level is copied, so editing the copy's levels leaves the source unchanged.
        /// </summary>
        public PrintingPagePrintLevelItem(PrintingPagePrintLevelItem item)
            : base()
        {
            PrintingLevels = new List<PrintingLevel>();
            foreach (var printingLevel in item.PrintingLevels)
            {
                PrintingLevels.Add(new PrintingLevel(printingLevel));
            }
        }
        #endregion

        #region Public accessors
        public override string Display
        {
            get { return "Report Levels Setup"; }
        }
        public List<PrintingLevel> PrintingLevels
        { get; set; }
        #endregion

        #region Public methods
        public override bool IsDirective()
        {
            return true;
        }
        #endregion

        #region ISpecialSerializer
        public override void Serialize(Serializer s, bool isLoading)
        {
            // On load the list is emptied first, so the count read below must come from the
            // serializer, which fills the local passed as an expression.
            if (isLoading) PrintingLevels = new List<PrintingLevel>();
            int numberOfPrintingLevels = PrintingLevels.Count;
            s.Serialize(() => numberOfPrintingLevels, "PrintingPagePrintLevelItem_NumberOfPrintingLevels");
            for (int i = 0; i < numberOfPrintingLevels; i++)
            {
                // When loading, a placeholder level numbered i + 1 is created and filled by the
                // serializer under a 1-based key, for example
                // PrintingPagePrintLevelItem_PrintingLevel1 for index 0.
                var pl = isLoading ? new PrintingLevel(i + 1, "Enter name", NumberStyle.Integer, 1) : this.PrintingLevels[i];
                s.Serialize(() => pl, "PrintingPagePrintLevelItem_PrintingLevel" + (i + 1).ToString());
                if (isLoading) PrintingLevels.Add(pl);
            }
            if (isLoading && (numberOfPrintingLevels == 0))
            {
                PrintingLevels.Add(PrintingLevel.DefaultPrintingLevel());
            }
        }
        #endregion

        #region IPrintToXml Methods
        public XElement ToXml()
        {
            XElement xe = new XElement("PrintingPagePrintLevelItem");
            int numberOfPrintingLevels = PrintingLevels.Count;
            xe.Add(new XAttribute("NumberOfPrintingLevels", numberOfPrintingLevels));
            for (int i = 0; i < numberOfPrintingLevels; i++)
            {
                xe.Add(PrintingLevels[i].ToXml());
            }

            return xe;
        }

        public static PrintingPagePrintLevelItem FromXml(XElement xe)
        {
            List<PrintingLevel> printingLevels = new List<PrintingLevel>();
            // Data without a count attribute loads as the single default level.
            if (xe.Attribute("NumberOfPrintingLevels") == null)
            {
                var pl = PrintingLevel.DefaultPrintingLevel();
                printingLevels.Add(pl);
            }
            else
            {
                int numberOfPrintingLevels = int.Parse(xe.Attribute("NumberOfPrintingLevels").Value);
                // Levels are taken from the first N child elements in order. Fewer children than
                // the stored count makes list[i] throw ArgumentOutOfRangeException.
                var list = xe.Elements().ToList();
                for (int i = 0; i < numberOfPrintingLevels; i++)
                {
                    var pl = list[i];
                    var printingLevel = pl != null ? PrintingLevel.FromXml(pl) : new PrintingLevel(i, "Enter name", NumberStyle.Integer, 1);
                    printingLevels.Add(printingLevel);
                }
            }

            return new PrintingPagePrintLevelItem { PrintingLevels = printingLevels };
        }
        #endregion
    }
}
