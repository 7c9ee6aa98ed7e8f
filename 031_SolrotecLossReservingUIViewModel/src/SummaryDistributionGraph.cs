/*
 * Holds the histogram data for one segment's summary graph of bootstrap model distributions. There
 * are fourteen vectors: a frequency and x-axis pair for each of CL, BF and CC on paid loss and on
 * incurred loss, plus one summary pair. SetToDefaultValues fills every vector with 101 NaN
 * entries. AddToMatlabInput writes each vector into a string dictionary under a segment-prefixed
 * key, and LoadFromMatlabResults reads the same keys back, replacing only the vectors whose keys
 * are present. Serialize persists the same fourteen vectors under shorter names that drop the
 * "Method_" part.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Solrotec.LossReserving.UI.Common;
using SyvaLio;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// A Table specialised for the summary distribution graphs; each override here handles all
    /// fourteen vectors and then defers to the Table base where the base has an equivalent.
    /// </summary>
    public class SummaryDistributionGraph : Table
    {
        /// <summary>
        /// Each HistFreq vector pairs with the HistX vector of the same method and loss type; the
        /// 101-entry length is guaranteed only for defaults, because loading replaces an array with
        /// whatever the parser returns.
        /// </summary>
        public double[] Method_PaidCL_HistFreq { get; private set; } // distribution of CL-estimated ultimates for Paid loss
        public double[] Method_PaidCL_HistX { get; private set; } // x-axis values for distribution of CL-estimated ultimates for Paid loss
        public double[] Method_PaidBF_HistFreq { get; private set; } // distribution of BF-estimated ultimates for Paid loss
        public double[] Method_PaidBF_HistX { get; private set; } // x-axis values for distribution of BF-estimated ultimates for Paid loss
        public double[] Method_PaidCC_HistFreq { get; private set; } // distribution of CC-estimated ultimates for Paid loss
        public double[] Method_PaidCC_HistX { get; private set; } // x-axis values for distribution of CC-estimated ultimates for Paid loss


        public double[] Method_IncdCL_HistFreq { get; private set; } // distribution of CL-estimated ultimates for Incd loss
        public double[] Method_IncdCL_HistX { get; private set; } // x-axis values for distribution of CL-estimated ultimates for Incd loss
        public double[] Method_IncdBF_HistFreq { get; private set; } // distribution of BF-estimated ultimates for Incd loss
        public double[] Method_IncdBF_HistX { get; private set; } // x-axis values for distribution of BF-estimated ultimates for Incd loss
        public double[] Method_IncdCC_HistFreq { get; private set; } // distribution of CC-estimated ultimates for Incd loss
        public double[] Method_IncdCC_HistX { get; private set; } // x-axis values for distribution of CC-estimated ultimates for Incd loss

        public double[] Method_Summary_HistFreq { get; private set; } // composite (weighted) histogram of all types of input endpoints
        public double[] Method_Summary_HistX { get; private set; } // x axis for composite histogram of input endpoints

        /// <summary>
        /// Read only by BestEstimateTitle; it is null when the parameterless constructor is used.
        /// </summary>
        private readonly ODPBootstrap _owner;        
        
        /// <summary>
        /// Does not call SetToDefaultValues and leaves _owner null, so the vectors are not given
        /// their NaN defaults here and BestEstimateTitle omits the shifted marker.
        /// </summary>
        public SummaryDistributionGraph() { }
        public SummaryDistributionGraph(ODPBootstrap owner, Segment theMyLOB, System.Action<Table> initAction) : base(theMyLOB, initAction)
        {
            _owner = owner;
            // Defaults are set before CalculationsON is turned on, so every vector already holds
            // 101 NaN entries when calculations become enabled.
            SetToDefaultValues();
            CalculationsON = true;
        }

        /// <summary>
        /// Identifies this table as the summary distribution graphs when it is exported.
        /// </summary>
        protected override eDataObjectType _ExportID => eDataObjectType.SummaryDistribution_Graphs;

        /// <summary>
        /// Always returns true, so this table is always included in Excel output.
        /// </summary>
        public override bool RenderToExcel() { return true; }
        protected override string InternalTitle
        {
            get 
            {
                const string baseTitle = "ODP Bootstrap Summary of Model Distributions";
                // The fixed base title first gets the simulation options appended, then keywords,
                // with both flags passed as true.
                return base.AppendKeywords(base.AppendSimOptions(baseTitle), true, true);
            }
        }
        /// <summary>
        /// The ?? binds before ?:, so a null owner counts as false; with EnableShiftedDistribution
        /// true this gives "Best Est. (Wgtd, Sftd)", otherwise "Best Est. (Wgtd)".
        /// </summary>
        public string BestEstimateTitle => $"Best Est. (Wgtd{(_owner?.EnableShiftedDistribution ?? false ? ", Sftd" : "")})";
        /// <summary>
        /// Not assigned anywhere in this class; it holds whatever a caller sets.
        /// </summary>
        public string CompositeTitle { get; set; }
        #region Summary functions
        /// <summary>
        /// Resets the base table first, then replaces all fourteen vectors with fresh arrays, so
        /// any array held elsewhere is detached rather than cleared.
        /// </summary>
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            // NaN fills every slot so that a vector with no results is distinguishable from one
            // holding real zeros.
            Method_PaidCL_HistFreq = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            Method_PaidCL_HistX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            Method_PaidBF_HistFreq = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            Method_PaidBF_HistX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            Method_PaidCC_HistFreq = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            Method_PaidCC_HistX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);

            Method_IncdCL_HistFreq = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            Method_IncdCL_HistX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            Method_IncdBF_HistFreq = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            Method_IncdBF_HistX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            Method_IncdCC_HistFreq = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            Method_IncdCC_HistX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);

            Method_Summary_HistFreq = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            Method_Summary_HistX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
        }
        /// <summary>
        /// Builds each key as the segment prefix plus a fixed name, for example prefix +
        /// "Method_PaidCL_HistFreq". AddOrUpdate overwrites any value already stored under that
        /// key. The result of the base call is returned after all fourteen entries are written.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // get the prefix to use for this segment
            string bstrName = Utilities.CreateLOBPrefix(SegmentIndex);
            
            //---------------------------------------------------------------------
            
            string key = bstrName + "Method_PaidCL_HistFreq";
            // The vector is passed as a row-vector string because the dictionary carries only
            // strings; LoadFromMatlabResults parses the same form back.
            string val = Method_PaidCL_HistFreq.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, val);
            
            key = bstrName + "Method_PaidCL_HistX";
            val = Method_PaidCL_HistX.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, val);
            
            key = bstrName + "Method_PaidBF_HistFreq";
            val = Method_PaidBF_HistFreq.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, val);

            key = bstrName + "Method_PaidBF_HistX";
            val = Method_PaidBF_HistX.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, val);

            key = bstrName + "Method_PaidCC_HistFreq";
            val = Method_PaidCC_HistFreq.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, val);

            key = bstrName + "Method_PaidCC_HistX";
            val = Method_PaidCC_HistX.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, val);
            
            key = bstrName + "Method_IncdCL_HistFreq";
            val = Method_IncdCL_HistFreq.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, val);
            
            key = bstrName + "Method_IncdCL_HistX";
            val = Method_IncdCL_HistX.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, val);
            
            key = bstrName + "Method_IncdBF_HistFreq";
            val = Method_IncdBF_HistFreq.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, val);
            
            key = bstrName + "Method_IncdBF_HistX";
            val = Method_IncdBF_HistX.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, val);
            
            key = bstrName + "Method_IncdCC_HistFreq";
            val = Method_IncdCC_HistFreq.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, val);

            key = bstrName + "Method_IncdCC_HistX";
            val = Method_IncdCC_HistX.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, val);
            
            // The summary pair uses the bare names "HistFreq" and "HistX" rather than
            // "Method_Summary_…", and LoadFromMatlabResults must look up these same names.
            key = bstrName + "HistFreq";
            val = Method_Summary_HistFreq.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, val);
            
            key = bstrName + "HistX";
            val = Method_Summary_HistX.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, val);
            
            //---------------------------------------------------------------------
            
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }
        /// <summary>
        /// For each vector, the key is rebuilt from the segment prefix and looked up. A missing key
        /// leaves that vector as it was (defaults or earlier results), so a partial result set
        /// updates only the vectors it contains. The base result is returned at the end.
        /// </summary>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // bstrName is reused for every lookup and holds a full key after each append, which is
            // why the prefix is recomputed before each block.
            string bstrName = null; // key used to look up each value
            string val = null; // value read from the key-value dictionary used to call the service/performed the calculation
            
            // get the prefix to use for this segment
            bstrName = Utilities.CreateLOBPrefix(SegmentIndex);
            
            // get the values to load
            bstrName = bstrName + "Method_PaidCL_HistFreq";
            // Checking ContainsKey first avoids the KeyNotFoundException the indexer would throw
            // for an absent key.
            if (KVPInfo.ContainsKey(bstrName))
            {
                val = KVPInfo[bstrName];
                // The whole array is replaced, so the new vector's length comes from the parsed
                // string and not from the 101-entry default.
                Method_PaidCL_HistFreq = val.N_FromRowVectorString<double>();
            }
            
            // Without recomputing the prefix, this append would extend the previous full key
            // instead of the prefix.
            bstrName = Utilities.CreateLOBPrefix(SegmentIndex);
            bstrName = bstrName + "Method_PaidCL_HistX";
            if (KVPInfo.ContainsKey(bstrName))
            {
                val = KVPInfo[bstrName];
                Method_PaidCL_HistX = val.N_FromRowVectorString<double>();
            }
            
            bstrName = Utilities.CreateLOBPrefix(SegmentIndex);
            bstrName = bstrName + "Method_PaidBF_HistFreq";
            if (KVPInfo.ContainsKey(bstrName))
            {
                val = KVPInfo[bstrName];
                Method_PaidBF_HistFreq = val.N_FromRowVectorString<double>();
            }
            
            bstrName = Utilities.CreateLOBPrefix(SegmentIndex);
            bstrName = bstrName + "Method_PaidBF_HistX";
            if (KVPInfo.ContainsKey(bstrName))
            {
                val = KVPInfo[bstrName];
                Method_PaidBF_HistX = val.N_FromRowVectorString<double>();
            }

            bstrName = Utilities.CreateLOBPrefix(SegmentIndex);
            bstrName = bstrName + "Method_PaidCC_HistFreq";
            if (KVPInfo.ContainsKey(bstrName))
            {
                val = KVPInfo[bstrName];
                Method_PaidCC_HistFreq = val.N_FromRowVectorString<double>();
            }

            bstrName = Utilities.CreateLOBPrefix(SegmentIndex);
            bstrName = bstrName + "Method_PaidCC_HistX";
            if (KVPInfo.ContainsKey(bstrName))
            {
                val = KVPInfo[bstrName];
                Method_PaidCC_HistX = val.N_FromRowVectorString<double>();
            }




            // The incurred-loss vectors follow the same pattern as the paid ones, with "Incd" in
            // place of "Paid" in each key.
            bstrName = Utilities.CreateLOBPrefix(SegmentIndex);
            bstrName = bstrName + "Method_IncdCL_HistFreq";
            if (KVPInfo.ContainsKey(bstrName))
            {
                val = KVPInfo[bstrName];
                Method_IncdCL_HistFreq = val.N_FromRowVectorString<double>();
            }
            
            bstrName = Utilities.CreateLOBPrefix(SegmentIndex);
            bstrName = bstrName + "Method_IncdCL_HistX";
            if (KVPInfo.ContainsKey(bstrName))
            {
                val = KVPInfo[bstrName];
                Method_IncdCL_HistX = val.N_FromRowVectorString<double>();
            }
            
            bstrName = Utilities.CreateLOBPrefix(SegmentIndex);
            bstrName = bstrName + "Method_IncdBF_HistFreq";
            if (KVPInfo.ContainsKey(bstrName))
            {
                val = KVPInfo[bstrName];
                Method_IncdBF_HistFreq = val.N_FromRowVectorString<double>();
            }
            
            bstrName = Utilities.CreateLOBPrefix(SegmentIndex);
            bstrName = bstrName + "Method_IncdBF_HistX";
            if (KVPInfo.ContainsKey(bstrName))
            {
                val = KVPInfo[bstrName];
                Method_IncdBF_HistX = val.N_FromRowVectorString<double>();
            }
            
            bstrName = Utilities.CreateLOBPrefix(SegmentIndex);
            bstrName = bstrName + "Method_IncdCC_HistFreq";
            if (KVPInfo.ContainsKey(bstrName))
            {
                val = KVPInfo[bstrName];
                Method_IncdCC_HistFreq = val.N_FromRowVectorString<double>();
            }

            bstrName = Utilities.CreateLOBPrefix(SegmentIndex);
            bstrName = bstrName + "Method_IncdCC_HistX";
            if (KVPInfo.ContainsKey(bstrName))
            {
                val = KVPInfo[bstrName];
                Method_IncdCC_HistX = val.N_FromRowVectorString<double>();
            }

            
            // These bare summary key names must match the ones written in AddToMatlabInput.
            bstrName = Utilities.CreateLOBPrefix(SegmentIndex);
            bstrName = bstrName + "HistFreq";
            if (KVPInfo.ContainsKey(bstrName))
            {
                val = KVPInfo[bstrName];
                Method_Summary_HistFreq = val.N_FromRowVectorString<double>();
            }
            
            bstrName = Utilities.CreateLOBPrefix(SegmentIndex);
            bstrName = bstrName + "HistX";
            if (KVPInfo.ContainsKey(bstrName))
            {
                val = KVPInfo[bstrName];
                Method_Summary_HistX = val.N_FromRowVectorString<double>();
            }
            
            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }
        /// <summary>
        /// Restores the NaN defaults before the base reset; includeAssumptions has no effect here
        /// and is only passed on to the base.
        /// </summary>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // then perform a reset to the serivce provide data sets as well as the base dataset
            SetToDefaultValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }
        #endregion

        /// <summary>
        /// One call per vector serves both saving and loading, because each lambda names the
        /// property; isLoading is not consulted in this method.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Stored names drop the "Method_" part used in the dictionary keys, so the two naming
            // schemes must be kept apart when renaming.
            serializer.Serialize(() => Method_PaidCL_HistFreq, "PaidCL_HistFreq");
            serializer.Serialize(() => Method_PaidCL_HistX, "PaidCL_HistX");
            serializer.Serialize(() => Method_PaidBF_HistFreq, "PaidBF_HistFreq");
            serializer.Serialize(() => Method_PaidBF_HistX, "PaidBF_HistX");
            serializer.Serialize(() => Method_PaidCC_HistFreq, "PaidCC_HistFreq");
            serializer.Serialize(() => Method_PaidCC_HistX, "PaidCC_HistX");

            serializer.Serialize(() => Method_IncdCL_HistFreq, "IncdCL_HistFreq");
            serializer.Serialize(() => Method_IncdCL_HistX, "IncdCL_HistX");
            serializer.Serialize(() => Method_IncdBF_HistFreq, "IncdBF_HistFreq");
            serializer.Serialize(() => Method_IncdBF_HistX, "IncdBF_HistX");
            serializer.Serialize(() => Method_IncdCC_HistFreq, "IncdCC_HistFreq");
            serializer.Serialize(() => Method_IncdCC_HistX, "IncdCC_HistX");

            // The summary pair is stored as "HistFreq" and "HistX", the same bare names used for
            // its dictionary keys.
            serializer.Serialize(() => Method_Summary_HistFreq, "HistFreq");
            serializer.Serialize(() => Method_Summary_HistX, "HistX");
        }

    }
}
