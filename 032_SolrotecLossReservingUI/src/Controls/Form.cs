/*
 * Provides a content control whose default style is looked up by its own type, and exposes OK and
 * Cancel button templates as dependency properties so that a style or a caller can supply the look
 * of both buttons.
 */
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Controls
{
    public class Form : ContentControl
    {
        static Form()
        {
            // Without this override the control would keep ContentControl's default style key and
            // never pick up a theme style written for Form.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Form),
                new FrameworkPropertyMetadata(typeof(Form)));
        }

        public static readonly DependencyProperty OKButtonTemplateProperty =
               DependencyProperty.Register("OKButtonTemplate",
               typeof(ControlTemplate),
               typeof(Form));

        public static readonly DependencyProperty CancelButtonTemplateProperty =
               DependencyProperty.Register("CancelButtonTemplate",
               typeof(ControlTemplate),
               typeof(Form));

        public ControlTemplate OKButtonTemplate
        {
            get { return (ControlTemplate)GetValue(OKButtonTemplateProperty); }
            set { SetValue(OKButtonTemplateProperty, value); }
        }

        public ControlTemplate CancelButtonTemplate
        {
            get { return (ControlTemplate)GetValue(CancelButtonTemplateProperty); }
            set { SetValue(CancelButtonTemplateProperty, value); }
        }
    }
}
