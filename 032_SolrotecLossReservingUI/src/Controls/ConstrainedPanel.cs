/*
 * Lets content be measured against a fixed width, height or both instead of the space the parent
 * offers, but only while Constrained is true. Each property is registered with AffectsMeasure, so
 * changing any of them re-runs MeasureOverride.
 */
namespace Solrotec.LossReserving.UI.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public class ConstrainedPanel : ContentControl
    {
        public static readonly DependencyProperty ConstrainedProperty = DependencyProperty.Register(nameof(Constrained), typeof(bool), typeof(ConstrainedPanel), new FrameworkPropertyMetadata(false) { AffectsMeasure = true });
        public static readonly DependencyProperty WidthConstraintProperty = DependencyProperty.Register(nameof(WidthConstraint), typeof(double), typeof(ConstrainedPanel), new FrameworkPropertyMetadata(double.NaN) { AffectsMeasure = true });
        public static readonly DependencyProperty HeightConstraintProperty = DependencyProperty.Register(nameof(HeightConstraint), typeof(double), typeof(ConstrainedPanel), new FrameworkPropertyMetadata(double.NaN) { AffectsMeasure = true });

        public bool Constrained
        {
            get { return (bool)this.GetValue(ConstrainedProperty); }
            set { this.SetValue(ConstrainedProperty, value); }
        }

        public double WidthConstraint
        {
            get { return (double)this.GetValue(WidthConstraintProperty); }
            set { this.SetValue(WidthConstraintProperty, value); }
        }

        public double HeightConstraint
        {
            get { return (double)this.GetValue(HeightConstraintProperty); }
            set { this.SetValue(HeightConstraintProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Since && binds tighter than ||, measuring falls through unchanged when Constrained
            // is false or when both constraints are NaN (their default).
            if (!this.Constrained || double.IsNaN(this.WidthConstraint) && double.IsNaN(this.HeightConstraint))
            {
                return base.MeasureOverride(availableSize);
            }

            // Each axis is chosen on its own: a NaN constraint keeps the offered size. For
            // example, WidthConstraint 200, HeightConstraint NaN and 500x300 offered gives
            // 200x300.
            var calculatedSize = new Size(
                double.IsNaN(this.WidthConstraint) ? availableSize.Width : this.WidthConstraint,
                double.IsNaN(this.HeightConstraint) ? availableSize.Height : this.HeightConstraint);

            // The base measure returns the content's desired size within that limit, not the
            // constraint itself.
            return base.MeasureOverride(calculatedSize);
        }
    }
}
