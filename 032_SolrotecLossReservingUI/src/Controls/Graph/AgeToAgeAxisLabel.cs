using System.Windows.Controls;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.Controls.Graph
{
    /// <summary>
    /// Label of a development axis whose periods are age-to-age intervals: a mark is shown by its
    /// own label (e.g. "12-24") rather than by its position.
    /// </summary>
    public class AgeToAgeAxisLabel : ContentControl
    {
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (newContent is IGraphAxisMark mark)
            {
                Content = mark.Label;
            }
        }
    }
}
