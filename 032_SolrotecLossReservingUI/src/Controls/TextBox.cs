/*
 * A TextBox subclass whose static constructor makes WPF look up a default style keyed by this type
 * rather than the base TextBox.
 */
using System.Windows;

namespace Solrotec.LossReserving.UI.Controls
{
    public class TextBox : System.Windows.Controls.TextBox
    {
        static TextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBox), new FrameworkPropertyMetadata(typeof(TextBox)));
        }
    }
}
