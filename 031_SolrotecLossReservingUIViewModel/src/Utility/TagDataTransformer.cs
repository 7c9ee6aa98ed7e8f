/*
 * Reads the string values tagged for one index out of a string map and passes each to a caller's
 * callback, parsed as a number, a row or column vector, or a matrix. Every Transform method goes
 * through TransformString, which builds the full key from the index prefix and the base tag.
 */
using System;
using System.Collections.Generic;
using SyvaLio;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel.Utility
{
    /// <summary>
    /// A helper class for translating the string data from a dictionary into double[] arrays and two-dimensional arrays
    /// </summary>
    public class TagDataTransformer : ITagDataTransformer
    {
        /// <summary>
        /// Keeps a reference to the map rather than a copy, so later changes to it are seen by
        /// every transform.
        /// </summary>
        public TagDataTransformer(Dictionary<string, string> map, int index)
        {
            this.map = map;
            this.index = index;
        }

        public void TransformScalar(string baseTag, Action<double> action)
        {
            TransformString(baseTag, v => action(v.N_ToDouble()));
        }

        public void TransformRow(string baseTag, Action<double[]> action)
        {
            TransformString(baseTag, v => action(v.N_FromRowVectorString<double>()));
        }

        public void TransformColumn(string baseTag, Action<double[]> action)
        {
            TransformString(baseTag, v => action(v.N_FromColVectorString<double>()));
        }

        public void TransformMatrix1(string baseTag, Action<double[,]> action)
        {
            TransformString(baseTag, v => action(v.N_FromMatrixString<double>()));
        }
        public void TransformMatrix2(string baseTag, Action<double[,]> action)
        {
            TransformString(baseTag, v => action(v.DoubleMatrixFromString()));
        }

        /// <summary>
        /// Runs the action only when the prefixed key exists and its value is non-empty. Otherwise
        /// nothing happens, so whatever the callback would have set keeps its previous value.
        /// </summary>
        public void TransformString(string baseTag, Action<string> action)
        {
            // For example, with index 2 and baseTag "X", the lookup key is the result of
            // CreateLOBPrefix(2) followed by "X".
            var fullTag = Utilities.CreateLOBPrefix(index) + baseTag;

            if (map.ContainsKey(fullTag))
            {
                var val = map[fullTag];
                if (!string.IsNullOrEmpty(val))
                    action(val);
            }
        }

        private readonly Dictionary<string, string> map;
        private readonly int index;
    }
}
