/*
 * Shows a segment's model selections inside a closable content item. Each DataContext change binds
 * SegmentName to the context's Name, and the property's change callback rebuilds Title from it. A
 * null context gets a fixed title instead. Visibility swaps between a no-segment message and the
 * selections control, and the close button raises CloseWindow.
 */
using Solrotec.LossReserving.UI.ViewModel;
using System.Windows;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Views.ContentItems
{
    /// <summary>
    /// Interaction logic for ModelSelections.xaml
    /// </summary>
    public partial class ModelSelections
    {
        /// <summary>
        /// Defaults to null, so the callback runs only when a bound Name differs from the current
        /// value.
        /// </summary>
        public static readonly DependencyProperty SegmentNameProperty = DependencyProperty.Register("SegmentName", typeof(string), typeof(ModelSelections), new PropertyMetadata(null, OnSegmentNameChanged));

        public ModelSelections()
        {
            InitializeComponent();
            SizeToContentPanel = this.LayoutRoot;
        }

        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            base.OnDataContextChanged(sender, e);
            if (this.DataContext!= null)
            {
                // Any non-null context gets this binding, even one that is not a Segment.
                Binding binding = new Binding();
                binding.Path = new PropertyPath("Name");
                binding.Source = this.DataContext;
                SetBinding(ModelSelections.SegmentNameProperty, binding);
            }
            else
            {
                this.Title = "Model Selections";
            }

            // Any context that is not a Segment, null included, shows the message instead of the
            // selections.
            SetVisibility(this.DataContext as Segment);
        }

        private void SetVisibility(Segment segment)
        {
            bool segmentIsSet = segment != null;

            NoSegmentMessage.Visibility = segmentIsSet ? Visibility.Collapsed : Visibility.Visible;
            ModelSelectionsUserControl.Visibility = !segmentIsSet ? Visibility.Collapsed : Visibility.Visible;
        }

        public string SegmentName
        {
            get { return (string)GetValue(ModelSelections.SegmentNameProperty); }
            set { SetValue(ModelSelections.SegmentNameProperty, value); }
        }

        private static void OnSegmentNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ModelSelections)d).OnSegmentNameChanged(e);
        }

        protected virtual void OnSegmentNameChanged(DependencyPropertyChangedEventArgs e)
        {
            // For example, "Motor" gives "Motor > Generic Selections", and a null name gives " >
            // Generic Selections".
            this.Title = string.Join(" > ", SegmentName ?? string.Empty, "Generic Selections");
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no handler is attached.
            this.CloseWindow?.Invoke();
        }
    }
}
