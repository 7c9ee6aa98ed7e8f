// Stand-in for Syncfusion.Shared.Wpf's window and spin box (Syncfusion.Windows.Shared, not
// served): ChromelessWindow is a plain WPF window; UpDown keeps a numeric value within its limits.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Shared")]

namespace Syncfusion.Windows.Shared
{
    /// <summary>A window without Syncfusion's own title bar drawing: a plain WPF window.</summary>
    public class ChromelessWindow : Window
    {
    }

    /// <summary>A spin box holding a number between MinValue and MaxValue.</summary>
    public class UpDown : Control
    {
        /// <summary>
        /// Step and NumberDecimalDigits are only stored in this stub, and with no template the
        /// control shows nothing, unlike Syncfusion's UpDown, which shows the value in an editable
        /// box with spin buttons that move it by Step.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(UpDown),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceValue));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            "MinValue", typeof(double), typeof(UpDown), new PropertyMetadata(double.MinValue));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(double), typeof(UpDown), new PropertyMetadata(double.MaxValue));

        public static readonly DependencyProperty StepProperty = DependencyProperty.Register(
            "Step", typeof(double), typeof(UpDown), new PropertyMetadata(1d));

        public static readonly DependencyProperty NumberDecimalDigitsProperty = DependencyProperty.Register(
            "NumberDecimalDigits", typeof(int), typeof(UpDown), new PropertyMetadata(0));

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public double Step
        {
            get { return (double)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        public int NumberDecimalDigits
        {
            get { return (int)GetValue(NumberDecimalDigitsProperty); }
            set { SetValue(NumberDecimalDigitsProperty, value); }
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var upDown = (UpDown)d;
            var v = value as double?;
            if (v == null)
                return null;
            return Math.Max(upDown.MinValue, Math.Min(upDown.MaxValue, v.Value));
        }
    }
}
