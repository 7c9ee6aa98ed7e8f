/*
 * Attaches the graph datasets stored in a WPF ResourceDictionary to PropertyObjectArray sources,
 * and detaches them again. Every SetDataSource overload ends in the selector version. That version
 * looks up a GraphData by key and gives each of its point sets a source: either one shared array,
 * or the Before or After array picked by the point set's StateName. Each assigned array is
 * remembered and registered with NotifyEventManager, so that Update runs on the dataset. DetachAll
 * reverses both steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class GraphHelper
    {
        public ResourceDictionary Resources { get; private set; }
        /// <summary>
        /// Arrays registered so far. Because this is a set, an array shared by several point sets
        /// or keys is stored once and detached once.
        /// </summary>
        private HashSet<PropertyObjectArray> _poSet = new HashSet<PropertyObjectArray>();

        public GraphHelper(ResourceDictionary resources)
        {
            Resources = resources;
        }

        #region single source management

        public void SetDataSources(IEnumerable<string> keys, PropertyObjectArray source)
        {
            foreach (var key in keys)
            {
                SetDataSource(key, ps => source);
            }
        }

        #endregion

        #region seperate source (for before and after)

        public void SetDataSource(string key, PropertyObjectArray source)
        {
            SetDataSource(key, ps => source);
        }

        /// <summary>
        /// Every point set in the keyed dataset receives the selector's result. A key that is
        /// missing from Resources, or that does not hold a GraphData, fails at the cast or at
        /// dataset.Items.
        /// </summary>
        public void SetDataSource(string key, Func<PointSet, PropertyObjectArray> selector)
        {
            GraphData dataset = (GraphData)Resources[key];
            foreach (PointSet pointSet in dataset.Items)
            {
                PropertyObjectArray po = selector(pointSet);
                pointSet.DataSource = po;
                AttachToPropertyObjectArray(po, dataset);
            }
        }

        public void SetDataSource(string key, PropertyObjectArray beforeData, PropertyObjectArray afterData)
        {
            SetDataSource(key, ps =>
            {
                switch (ps.StateName)
                {
                    case "Before":
                        return beforeData;
                    case "After":
                        return afterData;
                    default:
                        // Any other StateName throws here. Earlier point sets of the same dataset
                        // keep the sources already assigned and attached.
                        throw new InvalidOperationException();
                }
            });
        }

        public void SetDataSources(IEnumerable<string> keys, PropertyObjectArray beforeData, PropertyObjectArray afterData)
        {
            foreach (var key in keys)
            {
                SetDataSource(key, beforeData, afterData);
            }
        }

        #endregion

        #region attaching

        private void AttachToPropertyObjectArray(PropertyObjectArray po, GraphData dataset)
        {
            // While an export runs, the source above is still assigned but not tracked or
            // attached, so DetachAll leaves it alone.
            if (!Global.ExportInProgress)
            {
                _poSet.Add(po);
                NotifyEventManager.Attach(po, dataset, a => a.Update(), false);
            }
        }

        #endregion

        public void DetachAll()
        {
            foreach (var po in _poSet)
            {
                // Skips a null, which a selector may have returned and the set accepts once.
                if (po != null) NotifyEventManager.DetachAll(po);
            }
            _poSet.Clear();

            // Clears the sources of every GraphData in Resources, not only those set through this
            // helper.
            var graphDataSet = Resources.Values.OfType<GraphData>();
            foreach (var item in graphDataSet)
            {
                foreach (var pointSet in item.Items)
                {
                    pointSet.DataSource = null;
                }
            }
        }
    }
}
