/*
 * Models a page footer directive with left, center and right PageLabel slots, and moves it between
 * memory, the project serializer and XML. Fonts and colors come either from the project-wide title
 * settings reached through ObjectManager.Instance or from a footer setup view model. ToXml writes
 * the labels as three children in left, center, right order. FromXml reads them back by position
 * only and fills a blank, side-named label for any missing child.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    using System.Linq;
    using System.Xml.Linq;
    using Solrotec.LossReserving.UI.ViewModel.Printing;
    using Belnevan.Client.Common;

    public class PrintingPageFooterItem : PrintingDirectiveItem, IPrintToXml, ISpecialSerializer
    {
        private PageLabel _leftPageFooter;
        private PageLabel _centerPageFooter;
        private PageLabel _rightPageFooter;

        public PrintingPageFooterItem()
        {
            // Each constructor ends with all three slots assigned through SetPageFooter; this one
            // starts them as empty labels.
            SetPageFooter(new PageLabel(), new PageLabel(), new PageLabel());
        }

        public PrintingPageFooterItem(PageLabel leftFooter, PageLabel centerFooter, PageLabel rightFooter)
        {
            SetPageFooter(leftFooter, centerFooter, rightFooter);
        }

        /// <summary>
        /// The copy builds a new PageLabel from each of the source's labels, so the new item does
        /// not hold the source's PageLabel instances.
        /// </summary>
        public PrintingPageFooterItem(PrintingPageFooterItem footerItem) :
         this(new PageLabel(footerItem.LeftPageFooter),
                new PageLabel(footerItem.CenterPageFooter),
                new PageLabel(footerItem.RightPageFooter))
        {
        }

        #region Properties

        /// <summary>
        /// Looked up on the shared ObjectManager singleton on every read, so SetFontColor() needs a
        /// project model to be set there.
        /// </summary>
        public ProjectViewModel ProjectViewModel
        {
            get { return ObjectManager.Instance.ProjectModel; }
        }

        public override string Display
        {
            get { return "Page Footer"; }
        }

        public PageLabel LeftPageFooter
        {
            get { return _leftPageFooter; }
            set { _leftPageFooter = value; }
        }

        public PageLabel CenterPageFooter
        {
            get { return _centerPageFooter; }
            set { _centerPageFooter = value; }
        }

        public PageLabel RightPageFooter
        {
            get { return _rightPageFooter; }
            set { _rightPageFooter = value; }
        }

        /// <summary>
        /// These pass-throughs read through their PageLabel slot, so that slot must be non-null.
        /// </summary>
        public string LeftLabel
        {
            get { return LeftPageFooter.Label; }
        }

        public string CenterLabel
        {
            get { return CenterPageFooter.Label; }
        }

        public string RightLabel
        {
            get { return RightPageFooter.Label; }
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
        /// The constructors call this virtual method, so an override runs before any derived
        /// constructor body has run.
        /// </summary>
        protected virtual void SetPageFooter(PageLabel leftFooter, PageLabel centerFooter, PageLabel rightFooter)
        {
            _leftPageFooter = leftFooter;
            _centerPageFooter = centerFooter;
            _rightPageFooter = rightFooter;
        }

        #endregion

        #region Font & Color

        /// <summary>
        /// Copies font and color from the project's PrintingPageTitlesItem footer settings, left to
        /// left, center to center and right to right.
        /// </summary>
        public virtual void SetFontColor()
        {
            _leftPageFooter.SetFontColor(ProjectViewModel.PrintingPageTitlesItem.LeftPageFooterFont, ProjectViewModel.PrintingPageTitlesItem.LeftPageFooterColor);
            _centerPageFooter.SetFontColor(ProjectViewModel.PrintingPageTitlesItem.CenterPageFooterFont, ProjectViewModel.PrintingPageTitlesItem.CenterPageFooterColor);
            _rightPageFooter.SetFontColor(ProjectViewModel.PrintingPageTitlesItem.RightPageFooterFont, ProjectViewModel.PrintingPageTitlesItem.RightPageFooterColor);
        }

        /// <summary>
        /// Uses the same slot mapping, but takes the values from a footer setup view model, so a
        /// dialog's choices are applied to this item.
        /// </summary>
        public virtual void SetFontColor(PrintingPageFooterSetupChangeViewModel viewModel)
        {
            _leftPageFooter.SetFontColor(viewModel.LeftPageFooterFont, viewModel.LeftPageFooterColor);
            _centerPageFooter.SetFontColor(viewModel.CenterPageFooterFont, viewModel.CenterPageFooterColor);
            _rightPageFooter.SetFontColor(viewModel.RightPageFooterFont, viewModel.RightPageFooterColor);
        }

        #endregion
        #region Serialization

        /// <summary>
        /// Reads or writes the three backing fields by key in both directions. isLoading is
        /// ignored, so nothing is repaired after a load.
        /// </summary>
        public override void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => _leftPageFooter, "PrintingPageFooterItem_LeftFooter");
            s.Serialize(() => _centerPageFooter, "PrintingPageFooterItem_CenterFooter");
            s.Serialize(() => _rightPageFooter, "PrintingPageFooterItem_RightFooter");
        }

        public XElement ToXml()
        {
            var el = new XElement("PageFooterItem");

            el.Add(_leftPageFooter.ToXml());
            el.Add(_centerPageFooter.ToXml());
            el.Add(_rightPageFooter.ToXml());

            return el;
        }

        /// <summary>
        /// Children are matched by index (0 left, 1 center, 2 right), and their element names are
        /// ignored. For example, an element with one child gives that child as the left label, plus
        /// new blank "Center" and "Right" labels. The labels the constructor created are replaced
        /// in every case.
        /// </summary>
        public static PrintingPageFooterItem FromXml(XElement xe)
        {
            var item = new PrintingPageFooterItem();

            var leftFooter = xe.Elements().ElementAtOrDefault(0);
            if (leftFooter != null)
            {
                item.LeftPageFooter = PageLabel.FromXml(leftFooter);
            }
            else
            {
                var pageLabel = new PageLabel("Left", string.Empty);
                item.LeftPageFooter = pageLabel;
            }

            var centerFooter = xe.Elements().ElementAtOrDefault(1);
            if (centerFooter != null)
            {
                item.CenterPageFooter = PageLabel.FromXml(centerFooter);
            }
            else
            {
                var pageLabel = new PageLabel("Center", string.Empty);
                item.CenterPageFooter = pageLabel;
            }

            var rightFooter = xe.Elements().ElementAtOrDefault(2);
            if (rightFooter != null)
            {
                item.RightPageFooter = PageLabel.FromXml(rightFooter);
            }
            else
            {
                var pageLabel = new PageLabel("Right", string.Empty);
                item.RightPageFooter = pageLabel;
            }

            return item;
        }

        #endregion

        /// <summary>
        /// Only the left label's Font is tested. The result is true whenever it is non-null,
        /// whatever the center and right labels hold.
        /// </summary>
        public virtual bool AreFontsDefined()
        {
            if (_leftPageFooter.Font == null)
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
