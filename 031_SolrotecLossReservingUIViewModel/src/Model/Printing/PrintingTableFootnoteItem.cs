/*
 * Stores one centred PageLabel for the footnote printed beneath a table and presents it as a
 * printing directive. Font and colour come either from the current project's page-title settings
 * or from a footnote setup-change view model. Persistence goes through the Serializer under its
 * own key. XML output is a TableFootnoteItem element containing the label's XML, and FromXml
 * rebuilds an item from such an element or falls back to an empty label. The structure mirrors the
 * table-data item, with separate keys, element names and settings.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    using System.Linq;
    using System.Xml.Linq;
    using Solrotec.LossReserving.UI.ViewModel.Printing;
    using Belnevan.Client.Common;

    public class PrintingTableFootnoteItem : PrintingDirectiveItem, IPrintToXml
    {
        private PageLabel _centerTableFootnote;

        public PrintingTableFootnoteItem()
        {
            SetTableFootnote(new PageLabel());
        }

        public PrintingTableFootnoteItem(PageLabel centerData)
        {
            SetTableFootnote(centerData);
        }

        /// <summary>
        /// The source's label is passed into a new PageLabel, giving the copy a separate instance;
        /// replacing CenterTableFootnote on one item does not affect the other.
        /// </summary>
        public PrintingTableFootnoteItem(PrintingTableFootnoteItem dataItem)
            : this(new PageLabel(dataItem.CenterTableFootnote))
        {
        }

        #region Properties

        public ProjectViewModel ProjectViewModel
        {
            // Resolved through the ObjectManager singleton on each read rather than stored, so
            // styling follows the project that is current at call time.
            get { return ObjectManager.Instance.ProjectModel; }
        }

        public override string Display
        {
            get { return "Table Footnote Data"; }
        }

        public PageLabel CenterTableFootnote
        {
            get { return _centerTableFootnote; }
            set { _centerTableFootnote = value; }
        }

        public string CenterTableFootnoteLabel
        {
            // Needs CenterTableFootnote to be set before it is read.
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

        protected void SetTableFootnote(PageLabel centerTableFootnote)
        {
            _centerTableFootnote = centerTableFootnote;
        }

        #endregion

        #region Font & Color

        public void SetFontColor()
        {
            // Uses the footnote font and colour from the project's page-title settings, not the
            // table-data ones.
            _centerTableFootnote.SetFontColor(ProjectViewModel.PrintingPageTitlesItem.CenterTableFootnoteFont, ProjectViewModel.PrintingPageTitlesItem.CenterTableFootnoteColor);
        }

        public void SetFontColor(PrintingTableFootnoteSetupChangeViewModel viewModel)
        {
            // Applies the choices held by a footnote setup-change view model instead of the
            // project defaults.
            _centerTableFootnote.SetFontColor(viewModel.CenterTableFootnoteFont, viewModel.CenterTableFootnoteColor);
        }

        #endregion
        #region Serialization

        public override void Serialize(Serializer s, bool isLoading)
        {
            // This key differs from the table-data item's key, so each item finds its own label
            // when loading.
            s.Serialize(() => _centerTableFootnote, "PrintingTableFootnoteItem_CenterData");
        }

        public XElement ToXml()
        {
            var el = new XElement("TableFootnoteItem");

            // One child is written, so FromXml takes its Count == 1 path for this output.
            el.Add(_centerTableFootnote.ToXml());

            return el;
        }

        /// <summary>
        /// The label is read from the only child element, or else from the second. An element with
        /// no child falls back to an empty centred label, which has no font.
        /// </summary>
        public static PrintingTableFootnoteItem FromXml(XElement xe)
        {
            var item = new PrintingTableFootnoteItem();

            // Position 1 is the centre slot in a left-centre-right layout. ToXml writes only one
            // child, so an element it produced holds its label at position 0.
            var children = xe.Elements().ToList();
            // Example: three children select children[1]; none leaves centerData null, since
            // ElementAtOrDefault does not throw.
            var centerData = children.Count == 1 ? children[0] : children.ElementAtOrDefault(1);
            if (centerData != null)
            {
                item.CenterTableFootnote = PageLabel.FromXml(centerData);
            }
            else
            {
                var pageLabel = new PageLabel("Center", string.Empty);
                item.CenterTableFootnote = pageLabel;
            }

            return item;
        }

        #endregion

        public bool AreFontsDefined()
        {
            // Reports whether the footnote label has a font; the FromXml fallback label yields
            // false until SetFontColor supplies one.
            if (_centerTableFootnote.Font == null)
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
