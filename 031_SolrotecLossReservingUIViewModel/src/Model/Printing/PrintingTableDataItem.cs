/*
 * Keeps a single centred PageLabel for the table-data line of a printout and exposes it as a
 * printing directive. The label is styled from either the project's page-title settings, reached
 * through the ObjectManager singleton, or a setup-change view model. It is persisted through the
 * Serializer under a fixed key. It is also written to XML as a TableDataItem element wrapping the
 * label's own XML, which FromXml reads back.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    using System.Linq;
    using System.Xml.Linq;
    using Solrotec.LossReserving.UI.ViewModel.Printing;
    using Belnevan.Client.Common;

    public class PrintingTableDataItem : PrintingDirectiveItem, IPrintToXml
    {
        private PageLabel _centerTableData;

        public PrintingTableDataItem()
        {
            SetTableData(new PageLabel());
        }

        public PrintingTableDataItem(PageLabel centerData)
        {
            SetTableData(centerData);
        }

        /// <summary>
        /// Builds a new PageLabel from the source item's label, so the copy holds its own PageLabel
        /// instance and assigning CenterTableData on either item leaves the other untouched.
        /// </summary>
        public PrintingTableDataItem(PrintingTableDataItem dataItem)
            : this(new PageLabel(dataItem.CenterTableData))
        {
        }

        #region Properties

        public ProjectViewModel ProjectViewModel
        {
            // Looked up on the ObjectManager singleton at every access, so the parameterless
            // SetFontColor uses whichever project is current when it is called.
            get { return ObjectManager.Instance.ProjectModel; }
        }

        public override string Display
        {
            get { return "Table Data"; }
        }

        public PageLabel CenterTableData
        {
            get { return _centerTableData; }
            set { _centerTableData = value; }
        }

        public string CenterTableDataLabel
        {
            // Requires CenterTableData to be non-null; AreFontsDefined relies on the same
            // condition.
            get { return CenterTableData.Label; }
        }

        #endregion
        #region Public Methods

        public override bool IsDirective()
        {
            return true;
        }

        #endregion
        #region Protected Methods

        protected void SetTableData(PageLabel centerTableData)
        {
            _centerTableData = centerTableData;
        }

        #endregion

        #region Font & Color

        public void SetFontColor()
        {
            // Takes font and colour from the project-wide page-title settings, while the overload
            // below takes the same pair from a setup-change view model.
            _centerTableData.SetFontColor(ProjectViewModel.PrintingPageTitlesItem.CenterTableDataFont, ProjectViewModel.PrintingPageTitlesItem.CenterTableDataColor);
        }

        public void SetFontColor(PrintingTableDataSetupChangeViewModel viewModel)
        {
            _centerTableData.SetFontColor(viewModel.CenterTableDataFont, viewModel.CenterTableDataColor);
        }

        #endregion
        #region Serialization

        public override void Serialize(Serializer s, bool isLoading)
        {
            // The key string names this field in the saved data, so it has to stay the same
            // between saving and loading.
            s.Serialize(() => _centerTableData, "PrintingTableDataItem_CenterData");
        }

        public XElement ToXml()
        {
            var el = new XElement("TableDataItem");

            // The label's XML becomes the single child, which is the case FromXml reads from
            // position 0.
            el.Add(_centerTableData.ToXml());

            return el;
        }

        /// <summary>
        /// The label is read from the only child element, or from the second when there are several.
        /// With no children the item gets an empty centred label with no font.
        /// </summary>
        public static PrintingTableDataItem FromXml(XElement xe)
        {
            var item = new PrintingTableDataItem();

            // ToXml writes only one child; elements with several children keep the label at position 1.
            var children = xe.Elements().ToList();
            // With zero children ElementAtOrDefault(1) returns null instead of throwing, so
            // control reaches the fallback branch.
            var centerData = children.Count == 1 ? children[0] : children.ElementAtOrDefault(1);
            if (centerData != null)
            {
                item.CenterTableData = PageLabel.FromXml(centerData);
            }
            else
            {
                var pageLabel = new PageLabel("Center", string.Empty);
                item.CenterTableData = pageLabel;
            }

            return item;
        }

        #endregion

        public bool AreFontsDefined()
        {
            // Lets callers spot labels, such as the FromXml fallback, that SetFontColor has not
            // yet styled.
            if (_centerTableData.Font == null)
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
