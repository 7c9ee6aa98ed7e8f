/*
 * A selectable row for one segment: it holds the segment with its display name and dimension
 * values, and it notifies bindings when its selection flag changes.
 */
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class SegmentToLoad : INotifyPropertyChanged
    {
        /// <summary>
        /// New rows start selected.
        /// </summary>
        private bool isSelected = true;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Raises PropertyChanged only on a real change, so assigning the current value
                // fires no event.
                if (isSelected != value)
                {
                    isSelected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
                }
            }
        }

        /// <summary>
        /// Name, DimensionValues and Segment are plain auto-properties that raise no change
        /// notification.
        /// </summary>
        public string Name { get; set; }
        public string DimensionValues { get; set; }
        public Segment Segment { get; set; }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
