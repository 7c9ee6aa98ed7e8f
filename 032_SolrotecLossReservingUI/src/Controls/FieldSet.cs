using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// A framed group of fields of a form, with an optional header.
    /// </summary>
    public class FieldSet : GroupBox
    {
    }
}
