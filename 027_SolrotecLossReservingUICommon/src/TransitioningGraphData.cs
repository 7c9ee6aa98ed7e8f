/*
 * Switches one observable collection of RowPoints between named point sets. The set whose
 * StateName matches InitialState fills the collection on first access. GoToState hands another
 * set's points to SetData together with that same collection. MinX, MaxX, MinY and MaxY cover the
 * points of every set at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Markup;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.Common
{
    [ContentProperty("Items")]
    public class TransitioningGraphData : GraphData
    {
        public string InitialState { get; set; }
        public string CurrentState { get; private set; }
        /// <summary>
        /// Single throws when no set, or more than one set, has the requested state name.
        /// </summary>
        protected override ObservableCollection<RowPoint> GetData()
        {
            if (_graphData == null)
            {
                CurrentState = InitialState;
                var pointset = Items.Where(ps => ps.StateName == InitialState).Single();
                _points = from row in pointset select new RowPoint(pointset.XCol, pointset.YCol, row);
                _graphData = new ObservableCollection<RowPoint>(_points);
                AttachEvents();
            }
            return _graphData;
        }
        /// <summary>
        /// GetData runs first so the collection exists before SetData. _points is a deferred query,
        /// so each enumeration of it creates fresh RowPoints.
        /// </summary>
        public void GoToState(string stateName)
        {
            var data = GetData();
            CurrentState = stateName;
            var pointset = Items.Where(ps => ps.StateName == stateName).Single();
            _points = from row in pointset select new RowPoint(pointset.XCol, pointset.YCol, row);

            SetData(data, _points);
        }

        /// <summary>
        /// Returns null when no set yields a row, so an empty graph can be told apart from a bound
        /// of zero.
        /// </summary>
        private double? SelectAll(Func<IEnumerable<RowPoint>, double> func)
        {
            double? result = null;
            List<RowPoint> points = new List<RowPoint>();
            Items.ForEach(ps => points.AddRange(from row in ps select new RowPoint(ps.XCol, ps.YCol, row)));
            if (points.Count > 0)
            {
                result = func(points);
            }
            return result;
        }

        public double? MaxX()
        {
           return SelectAll(a => a.Max(b => b.X));
        }
        public double? MaxY()
        {
            double? result = SelectAll(a => a.Max(b => b.Y));
            return result;
        }
        public double? MinX()
        {
            double? result = SelectAll(a => a.Min(b => b.X));
            return result;
        }
        public double? MinY()
        {
            double? result = SelectAll(a => a.Min(b => b.Y));
            return result;
        }
    }

}
