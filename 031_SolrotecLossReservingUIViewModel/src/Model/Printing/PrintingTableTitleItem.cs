/*
 * Models a table title directive with five PageLabel slots: left, center and right titles, plus a
 * centered data label and a centered footnote label. The data and footnote slots are the same
 * kinds of content that PrintingTableDataItem and PrintingTableFootnoteItem hold on their own.
 * SetFontColor copies font and color into all five slots, either from the project's
 * PrintingPageTitlesItem, reached through ObjectManager.Instance, or from a setup view model.
 * Serialize uses five fixed keys. ToXml writes five ordered children, and FromXml reads them by
 * position, giving each missing one a default.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    using System.Linq;
    using System.Xml.Linq;
    using Solrotec.LossReserving.UI.ViewModel.Printing;
    using Belnevan.Client.Common;

    public class PrintingTableTitleItem : PrintingDirectiveItem, IPrintToXml
    {
        private PageLabel _leftTableTitle;
        private PageLabel _centerTableTitle;
        private PageLabel _rightTableTitle;
        private PageLabel _centerTableData;
        private PageLabel _centerTableFootnote;

        /// <summary>
        /// Every constructor fills all five slots, so the Label pass-throughs and SetFontColor can
        /// read them.
        /// </summary>
        public PrintingTableTitleItem()
        {
            SetTableTitle(new PageLabel(), new PageLabel(), new PageLabel());
            SetTableData(new PageLabel());
            SetTableFootnote(new PageLabel());
        }

        /// <summary>
        /// Only the titles come from the caller here; data and footnote start as empty labels.
        /// </summary>
        public PrintingTableTitleItem(PageLabel leftTitle, PageLabel centerTitle, PageLabel rightTitle)
        {
            SetTableTitle(leftTitle, centerTitle, rightTitle);
            SetTableData(new PageLabel());
            SetTableFootnote(new PageLabel());
        }

        public PrintingTableTitleItem(PageLabel leftTitle, PageLabel centerTitle, PageLabel rightTitle, PageLabel centerData,
            PageLabel centerFootnote)
        {
            SetTableTitle(leftTitle, centerTitle, rightTitle);
            SetTableData(centerData);
            SetTableFootnote(centerFootnote);
        }

        /// <summary>
        /// Passes a new PageLabel built from each of the five source labels, so the copy shares
        /// none of the source's label objects.
        /// </summary>
        public PrintingTableTitleItem(PrintingTableTitleItem titleItem) :
         this(new PageLabel(titleItem.LeftTableTitle),
                new PageLabel(titleItem.CenterTableTitle),
                new PageLabel(titleItem.RightTableTitle),
                new PageLabel(titleItem.CenterTableData),
                new PageLabel(titleItem.CenterTableFootnote))
        {
        }

        #region Properties

        /// <summary>
        /// Looked up on the ObjectManager singleton on every read; the parameterless SetFontColor
        /// needs the project model set there.
        /// </summary>
        public ProjectViewModel ProjectViewModel
        {
            get { return ObjectManager.Instance.ProjectModel; }
        }

        public override string Display
        {
            get { return "Table Titles"; }
        }

        public PageLabel LeftTableTitle
        {
            get { return _leftTableTitle; }
            set { _leftTableTitle = value; }
        }

        public PageLabel CenterTableTitle
        {
            get { return _centerTableTitle; }
            set { _centerTableTitle = value; }
        }

        public PageLabel RightTableTitle
        {
            get { return _rightTableTitle; }
            set { _rightTableTitle = value; }
        }

        /// <summary>
        /// These pass-throughs read the Label text of their slot, so that slot must be non-null.
        /// </summary>
        public string LeftTableTitleLabel
        {
            get { return LeftTableTitle.Label; }
        }

        public string CenterTableTitleLabel
        {
            get { return CenterTableTitle.Label; }
        }

        public string RightTableTitleLabel
        {
            get { return RightTableTitle.Label; }
        }

        public PageLabel CenterTableData
        {
            get { return _centerTableData; }
            set { _centerTableData = value; }
        }

        public string CenterTableDataLabel
        {
            get { return CenterTableData.Label; }
        }

        public PageLabel CenterTableFootnote
        {
            get { return _centerTableFootnote; }
            set { _centerTableFootnote = value; }
        }

        public string CenterTableFootnoteLabel
        {
            get { return CenterTableFootnote.Label; }
        }

        #endregion
        #region Public Methods

        public override bool IsDirective()
        {
            return true;
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// These setters are non-virtual, so the constructors always assign the slots exactly as
        /// written here.
        /// </summary>
        protected void SetTableTitle(PageLabel leftTableTitle, PageLabel centerTableTitle, PageLabel rightTableTitle)
        {
            _leftTableTitle = leftTableTitle;
            _centerTableTitle = centerTableTitle;
            _rightTableTitle = rightTableTitle;
        }

        protected void SetTableData(PageLabel centerTableData)
        {
            _centerTableData = centerTableData;
        }

        protected void SetTableFootnote(PageLabel centerTableFootnote)
        {
            _centerTableFootnote = centerTableFootnote;
        }

        #endregion

        #region Font & Color

        /// <summary>
        /// Copies font and color into all five slots from PrintingPageTitlesItem. The data and
        /// footnote slots use the same entries as the standalone table data and footnote items.
        /// </summary>
        public void SetFontColor()
        {
            _leftTableTitle.SetFontColor(ProjectViewModel.PrintingPageTitlesItem.LeftTableTitleFont, ProjectViewModel.PrintingPageTitlesItem.LeftTableTitleColor);
            _centerTableTitle.SetFontColor(ProjectViewModel.PrintingPageTitlesItem.CenterTableTitleFont, ProjectViewModel.PrintingPageTitlesItem.CenterTableTitleColor);
            _rightTableTitle.SetFontColor(ProjectViewModel.PrintingPageTitlesItem.RightTableTitleFont, ProjectViewModel.PrintingPageTitlesItem.RightTableTitleColor);
            _centerTableData.SetFontColor(ProjectViewModel.PrintingPageTitlesItem.CenterTableDataFont, ProjectViewModel.PrintingPageTitlesItem.CenterTableDataColor);
            _centerTableFootnote.SetFontColor(ProjectViewModel.PrintingPageTitlesItem.CenterTableFootnoteFont, ProjectViewModel.PrintingPageTitlesItem.CenterTableFootnoteColor);
        }

        /// <summary>
        /// Applies the five font and color pairs chosen in a table title setup view model.
        /// </summary>
        public void SetFontColor(PrintingTableTitleSetupChangeViewModel viewModel)
        {
            _leftTableTitle.SetFontColor(viewModel.LeftTableTitleFont, viewModel.LeftTableTitleColor);
            _centerTableTitle.SetFontColor(viewModel.CenterTableTitleFont, viewModel.CenterTableTitleColor);
            _rightTableTitle.SetFontColor(viewModel.RightTableTitleFont, viewModel.RightTableTitleColor);
            _centerTableData.SetFontColor(viewModel.CenterTableDataFont, viewModel.CenterTableDataColor);
            _centerTableFootnote.SetFontColor(viewModel.CenterTableFootnoteFont, viewModel.CenterTableFootnoteColor);
        }

        #endregion
        #region Serialization

        /// <summary>
        /// Five keyed calls serve both load and save; isLoading is not used.
        /// </summary>
        public override void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => _leftTableTitle, "PrintingTableTitleItem_LeftTitle");
            s.Serialize(() => _centerTableTitle, "PrintingTableTitleItem_CenterTitle");
            s.Serialize(() => _rightTableTitle, "PrintingTableTitleItem_RightTitle");
            s.Serialize(() => _centerTableData, "PrintingTableTitleItem_CenterData");
            s.Serialize(() => _centerTableFootnote, "PrintingTableTitleItem_CenterFootnote");
        }

        /// <summary>
        /// Children are written as left, center and right title, then data, then footnote, and
        /// FromXml reads them back by these positions.
        /// </summary>
        public XElement ToXml()
        {
            var el = new XElement("TableTitleItem");

            el.Add(_leftTableTitle.ToXml());
            el.Add(_centerTableTitle.ToXml());
            el.Add(_rightTableTitle.ToXml());
            el.Add(_centerTableData.ToXml());
            el.Add(_centerTableFootnote.ToXml());

            return el;
        }

        /// <summary>
        /// Each slot is read from a fixed child index from 0 to 4, and element names are ignored.
        /// For example, XML with only the three title children still loads, with the titles taken
        /// from it and the data and footnote slots set to the defaults below.
        /// </summary>
        public static PrintingTableTitleItem FromXml(XElement xe)
        {
            var item = new PrintingTableTitleItem();

            var leftTitle = xe.Elements().ElementAtOrDefault(0);

            if (leftTitle != null)
            {
                item.LeftTableTitle = PageLabel.FromXml(leftTitle);
            }
            else
            {
                // Missing title slots get a side-named label with empty text, and no font or color
                // is set here.
                var pageLabel = new PageLabel("Left", string.Empty);
                item.LeftTableTitle = pageLabel;
            }

            var centerTitle = xe.Elements().ElementAtOrDefault(1);

            if (centerTitle != null)
            {
                item.CenterTableTitle = PageLabel.FromXml(centerTitle);
            }
            else
            {
                var pageLabel = new PageLabel("Center", string.Empty);
                item.CenterTableTitle = pageLabel;
            }

            var rightTitle = xe.Elements().ElementAtOrDefault(2);
            if (rightTitle != null)
            {
                item.RightTableTitle = PageLabel.FromXml(rightTitle);
            }
            else
            {
                var pageLabel = new PageLabel("Right", string.Empty);
                item.RightTableTitle = pageLabel;
            }

            var centerData = xe.Elements().ElementAtOrDefault(3);
            if (centerData != null)
            {
                item.CenterTableData = PageLabel.FromXml(centerData);
            }
            else
            {
                // Unlike the title defaults, the data default is given an explicit Arial 9 regular
                // font in black.
                var pageLabel = new PageLabel("Center", string.Empty);
                pageLabel.Font = new System.Drawing.Font("Arial", 9, System.Drawing.FontStyle.Regular);
                pageLabel.Color = System.Drawing.Color.Black;
                item.CenterTableData = pageLabel;
            }

            var centerFootnote = xe.Elements().ElementAtOrDefault(4);
            if (centerFootnote != null)
            {
                item.CenterTableFootnote = PageLabel.FromXml(centerFootnote);
            }
            else
            {
                // The footnote default carries the text "&[Table Footnote]" and the same Arial 9
                // regular black styling as the data default.
                var pageLabel = new PageLabel("Center", "&[Table Footnote]");
                pageLabel.Font = new System.Drawing.Font("Arial", 9, System.Drawing.FontStyle.Regular);
                pageLabel.Color = System.Drawing.Color.Black;
                item.CenterTableFootnote = pageLabel;
            }

            return item;
        }

        #endregion

        /// <summary>
        /// Only the left title's Font is tested. The other four slots do not affect the result, and
        /// an override can change the test.
        /// </summary>
        public virtual bool AreFontsDefined()
        {
            if (_leftTableTitle.Font == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

    }
}
