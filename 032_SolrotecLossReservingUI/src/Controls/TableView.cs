/*
 * Screen counterpart of PrintingTableView: when content becomes a TableContent panel, it finds the
 * "TableTemplate" resource from this view's place in the tree and passes it to the panel. Other
 * content is ignored, and no panel reference is kept.
 */
using System.Windows.Controls;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.Controls
{
    public class TableView : View, ISupportsZoom
    {
        #region Overrides

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            Panel panel = newContent as Panel;

            if (panel != null)
            {
                AttachData(panel as TableContent);
            }
        }

        protected void AttachData(TableContent tc)
        {
            if (tc == null)
            {
                return;
            }

            // A missing resource gives null here, which TableContent.SetTemplate skips.
            TableTemplate tableTemplate = (TableTemplate)TryFindResource("TableTemplate");
            tc.SetTemplate(tableTemplate);
        }

        #endregion Overrides
    }
}
