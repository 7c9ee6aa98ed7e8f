// Stand-in for Syncfusion's buttons and drop-downs (Syncfusion.Windows.Tools.Controls, not
// served): ButtonAdv (a button showing its Label), SizeMode, DropDownButton (a labelled list of
// menu items that is open or not), SplitButtonAdv, DropDownMenuGroup, DropDownMenuItem and ColorPickerPalette. Plain
// WPF controls.
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls
{
    public enum SizeMode
    {
        Normal,
        Small,
        Large
    }

    public class ButtonAdv : Button
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(ButtonAdv), new PropertyMetadata(null, OnLabelChanged));

        /// <summary>
        /// SizeMode is only stored in this stub, unlike Syncfusion's ButtonAdv, which uses it to
        /// choose between small, normal and large layouts of its icon and label.
        /// </summary>
        public static readonly DependencyProperty SizeModeProperty =
            DependencyProperty.Register("SizeMode", typeof(SizeMode), typeof(ButtonAdv), new PropertyMetadata(SizeMode.Normal));

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public SizeMode SizeMode
        {
            get { return (SizeMode)GetValue(SizeModeProperty); }
            set { SetValue(SizeModeProperty, value); }
        }

        private static void OnLabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ButtonAdv)d).Content = e.NewValue;
        }
    }

    public class DropDownButton : HeaderedItemsControl
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(DropDownButton), new PropertyMetadata(null, OnLabelChanged));

        /// <summary>
        /// IsDropDownOpen is a plain flag in this stub and opens nothing, unlike Syncfusion's
        /// DropDownButton, which shows its items in a drop-down popup while it is open.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(DropDownButton), new PropertyMetadata(false));

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        private static void OnLabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DropDownButton)d).Header = e.NewValue;
        }
    }

    /// <summary>
    /// This stub has no button part and no Click event, unlike Syncfusion's SplitButtonAdv, which
    /// has a clickable main button beside the arrow that opens its items.
    /// </summary>
    public class SplitButtonAdv : HeaderedItemsControl
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(SplitButtonAdv), new PropertyMetadata(null, OnLabelChanged));

        public static readonly DependencyProperty SizeModeProperty =
            DependencyProperty.Register("SizeMode", typeof(SizeMode), typeof(SplitButtonAdv), new PropertyMetadata(SizeMode.Normal));

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public SizeMode SizeMode
        {
            get { return (SizeMode)GetValue(SizeModeProperty); }
            set { SetValue(SizeModeProperty, value); }
        }

        private static void OnLabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SplitButtonAdv)d).Header = e.NewValue;
        }
    }

    public class DropDownMenuGroup : ItemsControl
    {
    }

    public class DropDownMenuItem : MenuItem
    {
    }
}

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// Stand-in for Syncfusion's ColorPickerPalette: the colour chosen (Color), a plain WPF control.
    /// </summary>
    public class ColorPickerPalette : Control
    {
        /// <summary>
        /// Color changes here only when it is set or bound, since the stub shows no palette to pick
        /// from, unlike Syncfusion's ColorPickerPalette.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(System.Windows.Media.Color), typeof(ColorPickerPalette),
                new FrameworkPropertyMetadata(System.Windows.Media.Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public System.Windows.Media.Color Color
        {
            get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
