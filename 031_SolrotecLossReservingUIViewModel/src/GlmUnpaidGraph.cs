using Solrotec.LossReserving.UI.Common;
using SyvaLio;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Histogram and kernel density series for the GLM total unpaid distribution graph.
    /// </summary>
    public class GlmUnpaidGraph : Table, IUnpaidGraphDataSet, ISupportTitle, INotifyPropertyChanged
    {
        /// <summary>
        /// The init action does nothing, and every series stays null until results are loaded.
        /// </summary>
        public GlmUnpaidGraph(Segment segment) : base(segment, _ => { })
        {
            ResetValues();
        }

        /// <summary>
        /// This class has multiple graphs - they are provided in a dictionary and representd by these 3 graph lists.
        /// 
        /// HistFreq
        ///     Represents the height of the histogram bars as a list of doubles
        ///     Length must match that of HistX
        ///     
        /// HistX
        ///     The horizontal position of the histogram anchor. Used in conjunction with HistFreq to create the
        ///     histogram bars
        ///     Length must match that of HistFreq
        ///     
        /// KernDensity
        ///     Distinct, single graph data series.
        /// </summary>
        public double[] HistFreq { get; private set; }
        public double[] HistX { get; private set; }
        public double[] KernDensity { get; private set; }

        /// <summary>
        /// Null marks a series with no data.
        /// </summary>
        public void ResetValues()
        {
            this.HistFreq = null;
            this.HistX = null;
            this.KernDensity = null;
        }

        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Each tag sets only its own array. A missing key keeps the previous array, and
            // HistFreq and HistX lengths are not checked against each other here.
            var tagMappings = new Dictionary<string, Action<string>>
            {
                { "HistFreq", v => this.HistFreq= v.N_FromRowVectorString<double>() },
                { "HistX", v => this.HistX = v.N_FromRowVectorString<double>() },
                { "KernDensity", v => this.KernDensity = v.N_FromRowVectorString<double>() }
            };

            foreach (var tag in tagMappings.Keys)
            {
                // The key is the segment prefix, then "Method_PaidGL_", then the tag name.
                var key = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidGL_" + tag;
                if (KVPInfo.ContainsKey(key))
                {
                    tagMappings[tag](KVPInfo[key]);
                }
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // The arrays are stored as they stand, including null.
            serializer.Serialize(() => this.HistFreq, "");
            serializer.Serialize(() => this.HistX, "");
            serializer.Serialize(() => this.KernDensity, "");
        }

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            ResetValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        protected override eDataObjectType _ExportID => eDataObjectType.Glm_Unpaid_Graph;

        protected override string InternalTitle
        {
            get
            {
                var result = "GLM Total Unpaid Distribution";

                var settings = this.ProjectSettings;
                // Any value other than exactly "No", null included, adds "(Discounted)".
                if (settings != null && settings.EnDiscRate != "No")
                    result += " (Discounted)";

                return result;
            }
        }

        /// <summary>
        /// Maps the interface member onto the inherited CompositeTitle.
        /// </summary>
        string ISupportTitle.CompositeTitle => this.CompositeTitle;
    }

}
