using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// One point of a scatter series.
    /// </summary>
    public class GraphPoint
    {
        public GraphPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    /// <summary>
    /// The points of one scatter series; a new set of points replaces the old one with a single
    /// reset notice.
    /// </summary>
    public class GraphPointCollection : ObservableCollection<GraphPoint>, IRangeProvider
    {
        public void Reset(IEnumerable<GraphPoint> points)
        {
            Items.Clear();
            foreach (var point in points)
            {
                Items.Add(point);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// The smallest and largest value of the point property the path names ("X" or "Y") and
        /// their indexes; an empty series gives 0 to 0 at index -1.
        /// </summary>
        public Range GetRange(PropertyPath path)
        {
            bool useX = path.Path == nameof(GraphPoint.X);
            double min = 0, max = 0;
            int minIndex = -1, maxIndex = -1;
            for (int i = 0; i < Count; i++)
            {
                double value = useX ? this[i].X : this[i].Y;
                if (minIndex < 0 || value < min)
                {
                    min = value;
                    minIndex = i;
                }
                if (maxIndex < 0 || value > max)
                {
                    max = value;
                    maxIndex = i;
                }
            }
            return new Range(min, minIndex, max, maxIndex);
        }

        public object GetItem(int index)
        {
            return this[index];
        }
    }
}
