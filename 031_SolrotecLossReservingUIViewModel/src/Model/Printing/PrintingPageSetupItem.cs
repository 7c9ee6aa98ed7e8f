/*
 * Combines margin, orientation, page size, scaling and a list of printing levels into a single
 * page-setup directive. It can be copied, and it is serialized under fixed keys, with the level
 * list written as a count followed by one entry per level. It converts to and from a
 * PrintingPageSetupItem XML element whose first child is the margin and whose following children
 * are the levels. The default constructor, loading with zero levels and XML without a level count
 * each leave one default level in the list. The Scaling setter turns FitToPage into
 * NumberOfObjectsPerPage, and FromXml assigns through that setter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public class PrintingPageSetupItem : PrintingDirectiveItem, IPrintToXml
    {
        private Margin _margin;
        private PageOrientation _pageOrientation;
        private string _pageSize;
        private PageScaling _pageScaling;
        private int _numberOfObjectsPerPage;
        private int _manuallyScalePercent;

        public PrintingPageSetupItem()
        {
            _margin = new Margin();
            _pageOrientation = PageOrientation.Portrait;
            // Defaults here are portrait orientation, letter size and one object per page.
            _pageSize = PageSize.Letter;
            _pageScaling = PageScaling.NumberOfObjectsPerPage;
            _numberOfObjectsPerPage = 1;
            _manuallyScalePercent = 100; // default is 100% manual scaling
            // A new item starts with a single default level, so its list is not empty.
            PrintingLevels = new List<PrintingLevel> { PrintingLevel.DefaultPrintingLevel() };
        }

        public PrintingPageSetupItem(PrintingPageSetupItem item)
        {
            // Copies the other item's values. Each printing level is rebuilt through
            // PrintingLevel's copy constructor, so the two lists are separate.
            _margin = item.Margin;
            _pageOrientation = item.Orientation;
            _pageSize = item.Size;
            _pageScaling = item.Scaling;
            _numberOfObjectsPerPage = item.NumberOfObjectsPerPage;
            _manuallyScalePercent = item.ManuallyScalePercent;
            PrintingLevels = new List<PrintingLevel>();
            foreach (var level in item.PrintingLevels)
            {
                PrintingLevels.Add(new PrintingLevel(level));
            }
        }

        public override string Display => "Page Setup";

        public Margin Margin
        {
            get { return _margin; }
            set { _margin = value; }
        }

        public PageOrientation Orientation
        {
            get { return _pageOrientation; }
            set { _pageOrientation = value; }
        }

        public string Size
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        public PageScaling Scaling
        {
            get { return _pageScaling; }
            set
            {
                // FitToPage is stored as NumberOfObjectsPerPage and the current count is kept; for
                // example, a count of 3 then means three objects per page.
                if (value == PageScaling.FitToPage)
                    _pageScaling = PageScaling.NumberOfObjectsPerPage;
                else
                    _pageScaling = value;
            }
        }

        public int NumberOfObjectsPerPage
        {
            get { return _numberOfObjectsPerPage; }
            set { _numberOfObjectsPerPage = value; }
        }

        public int ManuallyScalePercent
        {
            get { return _manuallyScalePercent; }
            set { _manuallyScalePercent = value; }
        }

        /// <summary>
        /// The serialized and XML forms write the levels in list order and number them from 1.
        /// </summary>
        public List<PrintingLevel> PrintingLevels { get; set; }

        public override bool IsDirective()
        {
            return (true);
        }

        public override void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => Margin, "PrintingPageSetupItem_Margin");
            s.Serialize(() => Orientation, "PrintingPageSetupItem_Orientation");
            s.Serialize(() => Size, "PrintingPageSetupItem_Size");
            s.Serialize(() => Scaling, "PrintingPageSetupItem_Scaling");
            s.Serialize(() => NumberOfObjectsPerPage, "PrintingPageSetupItem_NumberOfObjectsPerPage");
            s.Serialize(() => ManuallyScalePercent, "PrintingPageSetupItem_ManuallyScalePercent");

            // On load the list is replaced with an empty one. The count below therefore starts at
            // 0, and the loop runs over the count the serializer reads back.
            if (isLoading)
            {
                PrintingLevels = new List<PrintingLevel>();
            }

            var numberOfPrintingLevels = PrintingLevels.Count;
            s.Serialize(() => numberOfPrintingLevels, "PrintingPageSetupItem_NumberOfPrintingLevels");
            for (var index = 0; index < numberOfPrintingLevels; index++)
            {
                // While loading, each entry starts as a placeholder with its 1-based number, the
                // name "Enter name", integer style and 1; the serializer then fills it and it is
                // appended. While saving, the existing level is written.
                var pl = isLoading
                    ? new PrintingLevel(index + 1, "Enter name", NumberStyle.Integer, 1) : PrintingLevels[index];
                // Keys are numbered from 1, so the level at index 0 uses the suffix 1.
                s.Serialize(() => pl, "PrintingPageSetupItem_PrintingLevel" + (index + 1));
                if (isLoading)
                    PrintingLevels.Add(pl);
            }

            // Ensures that loading a setup which stored no levels still leaves one default level.
            if (isLoading && numberOfPrintingLevels == 0)
                PrintingLevels.Add(PrintingLevel.DefaultPrintingLevel());
        }

        public XElement ToXml()
        {
            var psx = new XElement("PrintingPageSetupItem");
            // The margin must be the first child element, because FromXml reads it from position 0
            // and reads the levels from position 1 onward.
            psx.Add(_margin.ToXml());
            var pageOrientation = (int)_pageOrientation;
            psx.Add(new XAttribute("PageOrientation", pageOrientation));
            psx.Add(new XAttribute("PageSize", _pageSize));
            var pageScaling = (int)_pageScaling;
            psx.Add(new XAttribute("PageScaling", pageScaling));
            psx.Add(new XAttribute("NumberOfObjectsPerPage", _numberOfObjectsPerPage));
            psx.Add(new XAttribute("ManuallyScalePercent", _manuallyScalePercent));
            var numberOfPrintingLevels = PrintingLevels.Count;
            psx.Add(new XAttribute("NumberOfPrintingLevels", numberOfPrintingLevels));
            for (var i = 0; i < numberOfPrintingLevels; i++)
            {
                psx.Add(PrintingLevels[i].ToXml());
            }

            return psx;
        }

        public static PrintingPageSetupItem FromXml(XElement xe)
        {
            // Child 0 is the margin that ToXml writes first.
            var margin = Margin.FromXml(xe.Elements().FirstOrDefault());
            var pageOrientation = (PageOrientation)int.Parse(xe.Attribute("PageOrientation").Value);
            var pageSize = xe.Attribute("PageSize").Value;
            var pageScaling = (PageScaling)int.Parse(xe.Attribute("PageScaling").Value);
            var numberOfObjectsPerPage = int.Parse(xe.Attribute("NumberOfObjectsPerPage").Value);
            // Optional attribute; the percent is 100 when it is absent.
            var manuallyScalePercent = 100;
            if (xe.Attribute("ManuallyScalePercent") != null)
                manuallyScalePercent = int.Parse(xe.Attribute("ManuallyScalePercent").Value);
            var printingLevels = new List<PrintingLevel>();
            // When there is no level count, a single default level is used.
            if (xe.Attribute("NumberOfPrintingLevels") == null)
            {
                var printingLevel = PrintingLevel.DefaultPrintingLevel();
                printingLevels.Add(printingLevel);
            }
            else
            {
                var numberOfPrintingLevels = int.Parse(xe.Attribute("NumberOfPrintingLevels").Value);
                var xeOfPrintingLevels = xe.Elements().ToList();
                // Levels sit at child positions 1 to N after the margin; for example, a count of 2
                // reads children 1 and 2.
                for (var index = 1; index <= numberOfPrintingLevels; index++)
                {
                    var xePL = xeOfPrintingLevels[index];
                    var printingLevel = xePL != null
                        ? PrintingLevel.FromXml(xePL)
                        : new PrintingLevel(index, "Enter name", NumberStyle.Integer, 1);
                    printingLevels.Add(printingLevel);
                }
            }

            // Assigning through the properties sends Scaling through its setter, so a stored
            // FitToPage becomes NumberOfObjectsPerPage.
            var item = new PrintingPageSetupItem
            {
                Margin = margin,
                Orientation = pageOrientation,
                Size = pageSize,
                Scaling = pageScaling,
                NumberOfObjectsPerPage = numberOfObjectsPerPage,
                ManuallyScalePercent = manuallyScalePercent,
                PrintingLevels = printingLevels
            };

            return item;
        }
    }
}
