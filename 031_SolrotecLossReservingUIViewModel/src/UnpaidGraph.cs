/*
 * Holds the unpaid-distribution graph data for one table as eight groups of three double vectors,
 * each group having a HistFreq, a HistX and a KernDensity vector. The vectors start from
 * SetToDefaultValues. AddToMatlabInput and AddToProjectKVPs write them into a key/value dictionary
 * as row-vector strings, and LoadFromMatlabResults and LoadFromProjectKVPs read them back. Each
 * key is Utilities.CreateLOBPrefix(SegmentIndex) plus a per-vector name, so writes and reads must
 * use the same segment index. RunLocal, set through LoadFromMatlabResults2, stays on the object
 * and changes which keys later loads use for the PaidCL group. Titles are built on demand from the
 * table type and passed through the base-class append helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Belnevan.Client.Common;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class UnpaidGraph : Table
    {
        /// <summary>
        /// Evaluated on each read by calling GetTitle, so it always reflects the current table type
        /// and names.
        /// </summary>
        protected override string InternalTitle => GetTitle();

        /// <summary>
        /// Chooses one of three title texts and sends each through the same decoration:
        /// AppendSimOptions first, then AppendKeywords with both flags true.
        /// </summary>
        public string GetTitle()
        {
            // TableTypeEx is tested before TableType, so a Mack extension type gets the Mack title
            // even when TableType is LOBAggr. The Mack branch asks GetSubModelName for false,
            // while the general branch passes true.
            if (TableTypeEx == TableExtension.eMethodTableTypesEx.Mack)
            {
                var title = string.Format("Mack Total Unpaid Distribution - Paid {0}", GetSubModelName(false));
                return AppendKeywords(AppendSimOptions(title), true, true);
            }

            if (TableType == TableExtension.eMethodTableTypes.LOBAggr)
            {
                // The format string has no placeholders, so string.Format returns the text
                // unchanged.
                var title = string.Format("ODP Bootstrap Aggregate Unpaid Distribution – Best Estimate");
                return AppendKeywords(AppendSimOptions(title), true, true);
            }
            else
            {
                // The {0} and {1} slots sit side by side with no separator, so any spacing between
                // the source name and the sub-model name must come from those methods' results.
                var title = string.Format("ODP Bootstrap Total Unpaid Distribution – {0}{1}", GetSourceName(true), GetSubModelName(true));
                return AppendKeywords(AppendSimOptions(title), true, true);
            }

        }
        /// <summary>
        /// Gives a caller-supplied title the same two-step decoration that GetTitle uses. When
        /// forceSummary is set, AppendSummaryText runs last, on the already decorated text. The
        /// method is virtual, so subclasses can change how a cached table's title is adjusted.
        /// </summary>
        public virtual string AdjustTitle(string title, bool forceSummary)
        {
            string newTitle = AppendKeywords(AppendSimOptions(title), true, true);

            //sometimes its easier to just pass back the adjusted title of a cached table
            if (forceSummary)
                newTitle = AppendSummaryText(newTitle, true, true);

            return newTitle;
        }


        /// <summary>
        /// Twenty-four vectors in eight groups: PaidCL, PaidBF, PaidCC, IncdCL, IncdBF, IncdCC,
        /// LOBAggr and Summary. Within this class, only SetToDefaultValues and the load methods
        /// assign them. A new vector needs entries in SetToDefaultValues, Serialize,
        /// AddToMatlabInput and LoadFromMatlabResults to take part in every path.
        /// </summary>
        public double[] Method_PaidCL_HistFreq { get; private set; }
        public double[] Method_PaidCL_HistX { get; private set; }
        public double[] Method_PaidCL_KernDensity { get; private set; }
        public double[] Method_PaidBF_HistFreq { get; private set; }
        public double[] Method_PaidBF_HistX { get; private set; }
        public double[] Method_PaidBF_KernDensity { get; private set; }
        public double[] Method_PaidCC_HistFreq { get; private set; }
        public double[] Method_PaidCC_HistX { get; private set; }
        public double[] Method_PaidCC_KernDensity { get; private set; }
        public double[] Method_IncdCL_HistFreq { get; private set; }
        public double[] Method_IncdCL_HistX { get; private set; }
        public double[] Method_IncdCL_KernDensity { get; private set; }
        public double[] Method_IncdBF_HistFreq { get; private set; }
        public double[] Method_IncdBF_HistX { get; private set; }
        public double[] Method_IncdBF_KernDensity { get; private set; }
        public double[] Method_IncdCC_HistFreq { get; private set; }
        public double[] Method_IncdCC_HistX { get; private set; }
        public double[] Method_IncdCC_KernDensity { get; private set; }
        public double[] Method_LOBAggr_HistFreq { get; private set; }
        public double[] Method_LOBAggr_HistX { get; private set; }
        public double[] Method_LOBAggr_KernDensity { get; private set; }
        public double[] Method_Summary_HistFreq { get; private set; }
        public double[] Method_Summary_HistX { get; private set; }
        public double[] Method_Summary_KernDensity { get; private set; }

        /// <summary>
        /// Does not itself call SetToDefaultValues or set CalculationsON, unlike the segment
        /// constructor below.
        /// </summary>
        public UnpaidGraph() { }

        /// <summary>
        /// SetToDefaultValues runs after the base constructor has finished, so the default vectors
        /// replace anything assigned to them during base construction. CalculationsON is then set
        /// to true.
        /// </summary>
        public UnpaidGraph(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            SetToDefaultValues();
            CalculationsON = true;
        }

        /// <summary>
        /// Registers each of the 24 vector properties with the serializer through an expression
        /// naming that property. The same calls, in this order, run whether isLoading is true or
        /// false.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize<double>(() => Method_PaidCL_HistFreq);
            serializer.Serialize<double>(() => Method_PaidCL_HistX);
            serializer.Serialize<double>(() => Method_PaidCL_KernDensity);
            serializer.Serialize<double>(() => Method_PaidBF_HistFreq);
            serializer.Serialize<double>(() => Method_PaidBF_HistX);
            serializer.Serialize<double>(() => Method_PaidBF_KernDensity);
            serializer.Serialize<double>(() => Method_PaidCC_HistFreq);
            serializer.Serialize<double>(() => Method_PaidCC_HistX);
            serializer.Serialize<double>(() => Method_PaidCC_KernDensity);
            serializer.Serialize<double>(() => Method_IncdCL_HistFreq);
            serializer.Serialize<double>(() => Method_IncdCL_HistX);
            serializer.Serialize<double>(() => Method_IncdCL_KernDensity);
            serializer.Serialize<double>(() => Method_IncdBF_HistFreq);
            serializer.Serialize<double>(() => Method_IncdBF_HistX);
            serializer.Serialize<double>(() => Method_IncdBF_KernDensity);
            serializer.Serialize<double>(() => Method_IncdCC_HistFreq);
            serializer.Serialize<double>(() => Method_IncdCC_HistX);
            serializer.Serialize<double>(() => Method_IncdCC_KernDensity);
            serializer.Serialize<double>(() => Method_LOBAggr_HistFreq);
            serializer.Serialize<double>(() => Method_LOBAggr_HistX);
            serializer.Serialize<double>(() => Method_LOBAggr_KernDensity);
            serializer.Serialize<double>(() => Method_Summary_HistFreq);
            serializer.Serialize<double>(() => Method_Summary_HistX);
            serializer.Serialize<double>(() => Method_Summary_KernDensity);
        }
        /// <summary>
        /// Export identifier for this object type.
        /// </summary>
        public override eDataObjectType GetObjectExportID()
        {
            return eDataObjectType.UnpaidGraph_Graph;
        }

        /// <summary>
        /// Reports true whatever the vectors currently hold.
        /// </summary>
        public override bool RenderToExcel()
        {
            return true;
        }
       
        /// <summary>
        /// Restores the base defaults first. Each vector is then set from
        /// VectorSetToDefaultValues&lt;double&gt;(double.NaN, 101). Every assignment is
        /// independent, so the LOBAggr group being listed first has no effect on the result.
        /// </summary>
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            this.Method_LOBAggr_HistFreq = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_LOBAggr_HistX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_LOBAggr_KernDensity = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_PaidCL_HistFreq = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_PaidCL_HistX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_PaidCL_KernDensity = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_PaidBF_HistFreq = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_PaidBF_HistX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_PaidBF_KernDensity = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_PaidCC_HistFreq = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_PaidCC_HistX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_PaidCC_KernDensity = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_IncdCL_HistFreq = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_IncdCL_HistX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_IncdCL_KernDensity = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_IncdBF_HistFreq = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_IncdBF_HistX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_IncdBF_KernDensity = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_IncdCC_HistFreq = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_IncdCC_HistX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_IncdCC_KernDensity = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_Summary_HistFreq = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_Summary_HistX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
            this.Method_Summary_KernDensity = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 101);
        }
        
        /// <summary>
        /// Writes each vector as a row-vector string under the segment prefix plus a key name, then
        /// passes the same dictionary and index to base.AddToMatlabInput and returns its result.
        /// The first 21 keys are "Method_" plus group and suffix, e.g. Method_PaidBF_HistX. Entries
        /// go in through AddOrUpdate.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var key = "";
            var value = "";

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_LOBAggr_HistFreq";
            value = Method_LOBAggr_HistFreq.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_LOBAggr_HistX";
            value = Method_LOBAggr_HistX.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_LOBAggr_KernDensity";
            value = Method_LOBAggr_KernDensity.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCL_HistFreq";
            value = Method_PaidCL_HistFreq.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCL_HistX";
            value = Method_PaidCL_HistX.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCL_KernDensity";
            value = Method_PaidCL_KernDensity.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidBF_HistFreq";
            value = Method_PaidBF_HistFreq.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidBF_HistX";
            value = Method_PaidBF_HistX.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidBF_KernDensity";
            value = Method_PaidBF_KernDensity.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_HistFreq";
            value = Method_PaidCC_HistFreq.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_HistX";
            value = Method_PaidCC_HistX.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_KernDensity";
            value = Method_PaidCC_KernDensity.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCL_HistFreq";
            value = Method_IncdCL_HistFreq.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCL_HistX";
            value = Method_IncdCL_HistX.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCL_KernDensity";
            value = Method_IncdCL_KernDensity.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdBF_HistFreq";
            value = Method_IncdBF_HistFreq.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdBF_HistX";
            value = Method_IncdBF_HistX.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdBF_KernDensity";
            value = Method_IncdBF_KernDensity.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_HistFreq";
            value = Method_IncdCC_HistFreq.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_HistX";
            value = Method_IncdCC_HistX.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_KernDensity";
            value = Method_IncdCC_KernDensity.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            // The Summary vectors are written without their Method_Summary_ name: with a prefix P
            // the key is P + "HistFreq". LoadFromMatlabResults reads these same bare keys, so
            // renaming one here requires the matching change there.
            key = Utilities.CreateLOBPrefix(SegmentIndex) + "HistFreq";
            value = Method_Summary_HistFreq.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "HistX";
            value = Method_Summary_HistX.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "KernDensity";
            value = Method_Summary_KernDensity.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, value);

            // Base entries are added after this class's keys, and the base result is the only
            // status this method returns.
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }


        /// <summary>
        /// Stores runLocal in RunLocal before delegating. The flag outlives this call and also
        /// steers any later LoadFromMatlabResults or LoadFromProjectKVPs on this object.
        /// </summary>
        public bool LoadFromMatlabResults2(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex, bool runLocal = true)
        {
            RunLocal = runLocal;
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var key = "";
            var value = "";
            // Aggregate results use a stem that depends on the table type: AGG0001 for a
            // Compilation table, LOBAggr otherwise. Both stems fill the Method_LOBAggr_
            // properties. The read key has no "Method_" in front, e.g. P + "LOBAggr_HistFreq",
            // unlike the P + "Method_LOBAggr_HistFreq" that AddToMatlabInput writes.
            var prefix = TableType == TableExtension.eMethodTableTypes.Compilation ? "AGG0001" : "LOBAggr";
            
            key = Utilities.CreateLOBPrefix(SegmentIndex) + prefix+ "_HistFreq";
            // A missing key leaves the property as it was, whether that is the default or an
            // earlier load. A partial result set therefore replaces only the vectors it contains.
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_LOBAggr_HistFreq = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + prefix + "_HistX";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_LOBAggr_HistX = value.N_FromRowVectorString<Double>();
            }

            key= Utilities.CreateLOBPrefix(SegmentIndex) + prefix + "_KernDensity";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_LOBAggr_KernDensity = value.N_FromRowVectorString<Double>();
            }

            // With RunLocal true, the PaidCL vectors come from their own Method_PaidCL_ keys.
            // Otherwise the stem comes from MackName: for a MackName of M, the key is P +
            // "Method_M_HistFreq". The same choice applies to all three PaidCL vectors.
            key = Utilities.CreateLOBPrefix(SegmentIndex) + (RunLocal ? "Method_PaidCL_HistFreq" : "Method_" + MackName + "_HistFreq");
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_PaidCL_HistFreq = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + (RunLocal ? "Method_PaidCL_HistX" : "Method_" + MackName + "_HistX");
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_PaidCL_HistX = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + (RunLocal ? "Method_PaidCL_KernDensity" : "Method_" + MackName + "_KernDensity");
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_PaidCL_KernDensity = value.N_FromRowVectorString<Double>();
            }

            // From here on the key names are fixed. They match what AddToMatlabInput writes,
            // whatever RunLocal and the table type are.
            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidBF_HistFreq";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_PaidBF_HistFreq = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidBF_HistX";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_PaidBF_HistX = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidBF_KernDensity";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_PaidBF_KernDensity = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_HistFreq";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_PaidCC_HistFreq = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_HistX";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_PaidCC_HistX = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_KernDensity";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_PaidCC_KernDensity = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCL_HistFreq";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_IncdCL_HistFreq = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCL_HistX";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_IncdCL_HistX = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCL_KernDensity";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_IncdCL_KernDensity = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdBF_HistFreq";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_IncdBF_HistFreq = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdBF_HistX";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_IncdBF_HistX = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdBF_KernDensity";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_IncdBF_KernDensity = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_HistFreq";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_IncdCC_HistFreq = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_HistX";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_IncdCC_HistX = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_KernDensity";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_IncdCC_KernDensity = value.N_FromRowVectorString<Double>();
            }

            // The Summary vectors are read from the bare suffix keys, mirroring AddToMatlabInput.
            // HistFreq and HistX here always go through the row-vector parser.
            key = Utilities.CreateLOBPrefix(SegmentIndex) + "HistFreq";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_Summary_HistFreq = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "HistX";
            if (KVPInfo.ContainsKey(key))
            {
                value = KVPInfo[key];
                Method_Summary_HistX = value.N_FromRowVectorString<Double>();
            }

            key = Utilities.CreateLOBPrefix(SegmentIndex) + "KernDensity";
            if (KVPInfo.ContainsKey(key))
            {
                // For example, a value shaped like a;b;c goes to the column parser, and any value
                // with no ';' at all goes to the row parser.
                value = KVPInfo[key];

                //Sometimes the matlab return value is a row vector, and occasionally its a column vector
                //so we just need to check for which one we're dealing with and process accordingly
                if (value.IndexOf(';') != -1)
                    Method_Summary_KernDensity = value.N_FromColVectorString<Double>();
                else
                    Method_Summary_KernDensity = value.N_FromRowVectorString<Double>();
            }
            
            // The base load runs only after every vector above has been read, and its return value
            // is the method's result.
            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }


        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Vectors are reset before the base removal runs. SetToDefaultValues also calls
            // base.SetToDefaultValues, so base defaults are restored first as well.
            // includeAssumptions reaches only the base call.
            SetToDefaultValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        //Additional functions needed to get graph to work
        public override bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project saves reuse the engine-input keys exactly, including the bare Summary keys
            // and the Method_LOBAggr_ keys. The base therefore contributes through
            // base.AddToMatlabInput rather than a project-specific base method.
            return AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Project loads go through the engine-result parser. The aggregate vectors are then
        /// read back under the Method_LOBAggr_ keys that AddToProjectKVPs writes.
        /// </summary>
        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // The parser reads the PaidCL vectors from Method_PaidCL_ keys, as AddToProjectKVPs
            // writes them, only when RunLocal is true. With RunLocal false, it looks for the
            // MackName keys instead.
            var result = LoadFromMatlabResults(KVPInfo, SegmentIndex);
            // These reads run after the parser. If both P + "LOBAggr_HistFreq" and P +
            // "Method_LOBAggr_HistFreq" are present, the Method_ value is the one kept. They do
            // not change result, which comes only from LoadFromMatlabResults.
            var key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_LOBAggr_HistFreq";
            if (KVPInfo.ContainsKey(key))
                Method_LOBAggr_HistFreq = KVPInfo[key].N_FromRowVectorString<Double>();
            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_LOBAggr_HistX";
            if (KVPInfo.ContainsKey(key))
                Method_LOBAggr_HistX = KVPInfo[key].N_FromRowVectorString<Double>();
            key = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_LOBAggr_KernDensity";
            if (KVPInfo.ContainsKey(key))
                Method_LOBAggr_KernDensity = KVPInfo[key].N_FromRowVectorString<Double>();
            return result;
        }

        /// <summary>
        /// Plain settable text with no logic here, kept separate from InternalTitle, which always
        /// comes from GetTitle.
        /// </summary>
        public string CompositeTitle { get; set; }
    }
}
