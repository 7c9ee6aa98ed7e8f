using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// One labelled entry of a form: the header (the label) above the input it holds.
    /// </summary>
    public class Field : HeaderedContentControl
    {
    }
}
