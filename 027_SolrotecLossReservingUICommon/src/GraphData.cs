/*
 * Presents the rows of the first PointSet in Items as RowPoint objects for a chart, and relays
 * change notifications to listeners. The first enumeration builds a cached ObservableCollection
 * and a deferred query over that point set. Each later Update re-runs the query and merges the new
 * rows into the cached collection, so existing objects are kept and changed in place. While a
 * merge runs, the collection's own events are held back and one summary Add, Remove or Reset is
 * raised instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows.Markup;
using System.Linq;

namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// XAML content placed inside a GraphData element is added to Items.
    /// </summary>
    [ContentProperty("Items")]
    public class GraphData : IEnumerable<RowPoint>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Built once, on first enumeration, and then refreshed in place by SetData, so bound views
        /// keep their references.
        /// </summary>
        protected ObservableCollection<RowPoint> _graphData = null;
        /// <summary>
        /// True only while SetData runs, so that the inner collection's per-step events are not
        /// passed on.
        /// </summary>
        private bool suppressNotifications;

        public List<PointSet> Items { get; private set; }

        public GraphData()
        {
            Items = new List<PointSet>();
        }

        #region  IEnumerable Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IEnumerator<RowPoint> GetEnumerator()
        {
            return GetData().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected virtual ObservableCollection<RowPoint> GetData()
        {
            // Only the first point set is shown; Items.First throws InvalidOperationException if
            // Items is empty.
            if (_graphData == null)
            {
                PointSet points = Items.First();
                // Deferred query: each enumeration makes new RowPoint objects from the current
                // rows, which is what Update relies on to pick up fresh values.
                _points = points.Select(row => new RowPoint(points.XCol, points.YCol, row));
                _graphData = new ObservableCollection<RowPoint>(_points);
                AttachEvents();
            }
            return _graphData;
        }

        protected void AttachEvents()
        {
            // The handler is attached only here, when the cache is first built, so a collection
            // created during an export never forwards its own events.
            if (Solrotec.LossReserving.UI.Common.Global.ExportInProgress)
                return;

            _graphData.CollectionChanged += (OnGraphDataChanged);
        }

        protected IEnumerable<RowPoint> _points = null;

        private void OnGraphDataChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (suppressNotifications)
                return;

            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }

        private void RaiseCollectionReset()
        {
            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }


        /// <summary>
        /// Flattens every point set, not only the first, into new RowPoint objects; the result is
        /// not cached.
        /// </summary>
        public List<RowPoint> GetAllData()
        {
            return Items.SelectMany(ps => ps.Select(row => new RowPoint(ps.XCol, ps.YCol, row))).ToList();
        }

        #endregion //IEnumerable Members

        protected void SetData(ObservableCollection<RowPoint> oc, IEnumerable<RowPoint> pointCollection)
        {
            suppressNotifications = true;

            try
            {
                // Materialises the deferred query once, so the row count and the rows come from a
                // single run.
                RowPoint[] rows = pointCollection.ToArray();
                if (rows.Length == 0)
                {
                    // The Clear event is suppressed, so listeners get exactly one Reset.
                    oc.Clear();
                    RaiseCollectionReset();
                    return;
                }

                int row;
                List<RowPoint> oldItems = new List<RowPoint>();
                List<RowPoint> newItems = new List<RowPoint>();

                /* instead of removing everything and repopulating the collection
                 * update only the rows that are different
                 * avoid removing anything that is not different from the newly set data, so events will 
                 * get posted to the graph UI (no need to fire NotifyCollectionChanged)
                 */
                for (row = 0; row < rows.Length; row++)
                {
                    RowPoint rowPoint = rows[row];

                    if (row < oc.Count)  // overwrite an existing item in the collection and nullify the items we are pushing, so they can be garbage collected
                    {
                        // Copies the fresh values into the existing object, then clears the
                        // temporary one, which is never added to the collection.
                        oc[row].Update(rowPoint);   // replaces the info IN the collection item
                        rowPoint.Update(null);
                    }
                    else
                    {
                        oc.Add(rowPoint);
                        newItems.Add(rowPoint);
                    }
                }

                // One Add event for all appended rows; nothing is raised when none were appended.
                RaiseCollectionAdd(newItems);

                // remove any remaining rows in the visible points
                while (rows.Length < oc.Count)
                {
                    // Trims from the end. With 5 existing rows and 3 new ones, rows 0–2 are
                    // updated, then items 4 and 3 are removed, in that order.
                    oldItems.Add(oc[oc.Count - 1]);
                    oc.RemoveAt(oc.Count - 1);
                }


                RaiseCollectionRemove(oldItems);

            }
            finally
            {
                // Restores forwarding even if an update or Add throws.
                suppressNotifications = false;
            }
        }

        private void RaiseCollectionRemove(List<RowPoint> oldItems)
        {
            if ((CollectionChanged != null) && (oldItems != null) && (oldItems.Count > 0))
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItems));
        }

        private void RaiseCollectionAdd(List<RowPoint> newItems)
        {
            if ((CollectionChanged != null) && (newItems != null) && (newItems.Count > 0))
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems));
        }

        private void RaiseCollectionReplace(List<RowPoint> newItems, List<RowPoint> oldItems)
        {
            if ((CollectionChanged != null) && (newItems != null) && (newItems.Count > 0))
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newItems, oldItems));

        }


        public void Update()
        {
            // Merges the re-run query into the cached collection, then raises PropertyChanged.
            SetData(GetData(), _points);
            EventHelper.FireEvent(PropertyChanged, this, "");
        }


        public event PropertyChangedEventHandler PropertyChanged;
    }
}
