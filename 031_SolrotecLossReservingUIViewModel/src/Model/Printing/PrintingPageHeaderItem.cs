/*
 * Models a page header directive with three PageLabel slots (left, center and right), mirroring
 * the footer item with header-specific settings and keys. The three labels take font and color
 * from the header entries of the project's PrintingPageTitlesItem, reached through
 * ObjectManager.Instance, or from a header setup view model. Serialize stores the fields under
 * fixed keys. ToXml and FromXml exchange the labels as three ordered children of a PageHeaderItem
 * element and restore them by position.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    using System.Linq;
    using System.Xml.Linq;
    using Solrotec.LossReserving.UI.ViewModel.Printing;
    using Belnevan.Client.Common;

    public class PrintingPageHeaderItem : PrintingDirectiveItem, IPrintToXml, ISpecialSerializer
    {
        private PageLabel _leftPageHeader;
        private PageLabel _centerPageHeader;
        private PageLabel _rightPageHeader;

        public PrintingPageHeaderItem()
        {
            // All constructors route through SetPageHeader; the default one starts with three
            // empty labels.
            SetPageHeader(new PageLabel(), new PageLabel(), new PageLabel());
        }

        public PrintingPageHeaderItem(PageLabel leftHeader, PageLabel centerHeader, PageLabel rightHeader)
        {
            SetPageHeader(leftHeader, centerHeader, rightHeader);
        }

        /// <summary>
        /// Each of the source's labels is passed to PageLabel's constructor, so the copy gets its
        /// own label objects instead of sharing them.
        /// </summary>
        public PrintingPageHeaderItem(PrintingPageHeaderItem headerItem) :
         this(new PageLabel(headerItem.LeftPageHeader),
                new PageLabel(headerItem.CenterPageHeader),
                new PageLabel(headerItem.RightPageHeader))
        {
        }

        #region Properties

        /// <summary>
        /// Fetched from the ObjectManager singleton each time; the parameterless SetFontColor
        /// relies on it returning a project model.
        /// </summary>
        public ProjectViewModel ProjectViewModel
        {
            get { return ObjectManager.Instance.ProjectModel; }
        }

        public override string Display
        {
            get { return "Page Header"; }
        }

        public PageLabel LeftPageHeader
        {
            get { return _leftPageHeader; }
            set { _leftPageHeader = value; }
        }

        public PageLabel CenterPageHeader
        {
            get { return _centerPageHeader; }
            set { _centerPageHeader = value; }
        }

        public PageLabel RightPageHeader
        {
            get { return _rightPageHeader; }
            set { _rightPageHeader = value; }
        }

        /// <summary>
        /// These read the Label text of their slot directly and need that slot to be set.
        /// </summary>
        public string LeftLabel
        {
            get { return LeftPageHeader.Label; }
        }

        public string CenterLabel
        {
            get { return CenterPageHeader.Label; }
        }

        public string RightLabel
        {
            get { return RightPageHeader.Label; }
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
        /// An override of this virtual setter runs from the base constructors, before the derived
        /// class's own constructor body.
        /// </summary>
        protected virtual void SetPageHeader(PageLabel leftHeader, PageLabel centerHeader, PageLabel rightHeader)
        {
            _leftPageHeader = leftHeader;
            _centerPageHeader = centerHeader;
            _rightPageHeader = rightHeader;
        }

        #endregion

        #region Font & Color

        /// <summary>
        /// Pulls each slot's font and color from the matching header entry of the project-wide
        /// PrintingPageTitlesItem.
        /// </summary>
        public virtual void SetFontColor()
        {
            _leftPageHeader.SetFontColor(ProjectViewModel.PrintingPageTitlesItem.LeftPageHeaderFont, ProjectViewModel.PrintingPageTitlesItem.LeftPageHeaderColor);
            _centerPageHeader.SetFontColor(ProjectViewModel.PrintingPageTitlesItem.CenterPageHeaderFont, ProjectViewModel.PrintingPageTitlesItem.CenterPageHeaderColor);
            _rightPageHeader.SetFontColor(ProjectViewModel.PrintingPageTitlesItem.RightPageHeaderFont, ProjectViewModel.PrintingPageTitlesItem.RightPageHeaderColor);
        }

        /// <summary>
        /// Applies the fonts and colors held by a header setup view model, one pair per slot.
        /// </summary>
        public virtual void SetFontColor(PrintingPageHeaderSetupChangeViewModel viewModel)
        {
            _leftPageHeader.SetFontColor(viewModel.LeftPageHeaderFont, viewModel.LeftPageHeaderColor);
            _centerPageHeader.SetFontColor(viewModel.CenterPageHeaderFont, viewModel.CenterPageHeaderColor);
            _rightPageHeader.SetFontColor(viewModel.RightPageHeaderFont, viewModel.RightPageHeaderColor);
        }

        #endregion
        #region Serialization

        /// <summary>
        /// Uses the same three keyed calls for load and save; isLoading has no effect here.
        /// </summary>
        public override void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => _leftPageHeader, "PrintingPageHeaderItem_LeftHeader");
            s.Serialize(() => _centerPageHeader, "PrintingPageHeaderItem_CenterHeader");
            s.Serialize(() => _rightPageHeader, "PrintingPageHeaderItem_RightHeader");
        }

        /// <summary>
        /// Child order is left, center, right, and FromXml depends on exactly this order.
        /// </summary>
        public XElement ToXml()
        {
            var el = new XElement("PageHeaderItem");

            el.Add(_leftPageHeader.ToXml());
            el.Add(_centerPageHeader.ToXml());
            el.Add(_rightPageHeader.ToXml());

            return el;
        }

        /// <summary>
        /// Reads children 0, 1 and 2 as left, center and right, ignoring their names. Any missing
        /// position gets a new label named for its side with empty text. For example, two children
        /// fill left and center, and right becomes a blank "Right" label.
        /// </summary>
        public static PrintingPageHeaderItem FromXml(XElement xe)
        {
            var item = new PrintingPageHeaderItem();

            var leftHeader = xe.Elements().ElementAtOrDefault(0);
            if (leftHeader != null)
            {
                item.LeftPageHeader = PageLabel.FromXml(leftHeader);
            }
            else
            {
                var pageLabel = new PageLabel("Left", string.Empty);
                item.LeftPageHeader = pageLabel;
            }

            var centerHeader = xe.Elements().ElementAtOrDefault(1);
            if (centerHeader != null)
            {
                item.CenterPageHeader = PageLabel.FromXml(centerHeader);
            }
            else
            {
                var pageLabel = new PageLabel("Center", string.Empty);
                item.CenterPageHeader = pageLabel;
            }

            var rightHeader = xe.Elements().ElementAtOrDefault(2);
            if (rightHeader != null)
            {
                item.RightPageHeader = PageLabel.FromXml(rightHeader);
            }
            else
            {
                var pageLabel = new PageLabel("Right", string.Empty);
                item.RightPageHeader = pageLabel;
            }

            return item;
        }

        #endregion

        /// <summary>
        /// Returns true when the left label has a Font; the center and right labels are not
        /// examined.
        /// </summary>
        public virtual bool AreFontsDefined()
        {
            if (_leftPageHeader.Font == null)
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
