/*
 * A Blend behavior for TextBox that reruns binding validation on every text change. The source
 * property stays untouched until the binding's normal update trigger fires.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Solrotec.LossReserving.UI.Infrastructure.Behaviors
{
    public class TextChangeValidationBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.TextChanged += AssociatedObject_TextChanged;
        }

        private void AssociatedObject_TextChanged(object sender, TextChangedEventArgs e)
        {
            var expression = (sender as TextBox)?.GetBindingExpression(TextBox.TextProperty);
            if (expression == null) return;
            // Applies the binding's validation rules to the current text without writing it to the
            // source.
            expression.ValidateWithoutUpdate();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.TextChanged -= AssociatedObject_TextChanged;
        }
    }
}
