/*
 * Holds the residual graph matrices for the paid and incurred losses of one segment, and moves
 * them between a key/value dictionary, a project serializer and the graph views. Values arrive
 * through LoadFromMatlabResults, which LoadFromProjectKVPs also uses, or through Serialize. Each
 * of these paths then rebuilds sorted development, accident and calendar period lists from the
 * first three columns of the two residual plot matrices. The period properties return those lists,
 * or the base table's values when there are no plot rows. PaidSet and IncdSet wrap the same
 * instance and forward every read to its current paid or incurred matrices, so views see each
 * reload without being rebuilt.
 */
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Belnevan.Client.Common;
using SyvaLio;
using System;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class ResidualGraphs : Table
    {
        /// <summary>
        /// Sorted distinct period values that UpdateDateArrays takes from the residual plot
        /// matrices. Each is null when neither plot matrix has rows, and the period overrides below
        /// then defer to the base table.
        /// </summary>
        private double[] _devPeriods;
        private double[] _accPeriods;
        private double[] _calPeriods;
        #region LOB Members

        //***Graph 1 Residual Plots***              
        public Double[,] PaidResPlots1 { get; private set; }

        //***Graph 2 Mean Residual Curves***
        public Double[,] PaidMeanResidPriorToHeteroDevl { get; private set; }
        /// <summary>
        /// The Expo and Calr matrices are parsed through SpecialConvert on load, unlike the Devl
        /// matrix above. AddToMatlabInput writes them out as empty strings.
        /// </summary>
        public Double[,] PaidMeanResidPriorToHeteroExpo { get; private set; }
        public Double[,] PaidMeanResidPriorToHeteroCalr { get; private set; }

        //***Graph 3 Mean Residual Curves***
        public Double[,] PaidMeanResidAfterHeteroDevl { get; private set; }
        public Double[,] PaidMeanResidAfterHeteroExpo { get; private set; }
        public Double[,] PaidMeanResidAfterHeteroCalr { get; private set; }

        //***Graph 4 Residual Plots***              
        public Double[,] IncdResPlots1 { get; private set; }

        //***Graph 5 Mean Residual Curves***
        public Double[,] IncdMeanResidPriorToHeteroDevl { get; private set; }
        /// <summary>
        /// The incurred matrices follow the same pattern as the paid group, with the same parser
        /// for each role.
        /// </summary>
        public Double[,] IncdMeanResidPriorToHeteroExpo { get; private set; }
        public Double[,] IncdMeanResidPriorToHeteroCalr { get; private set; }

        //***Graph 6 Mean Residual Curves***
        public Double[,] IncdMeanResidAfterHeteroDevl { get; private set; }
        public Double[,] IncdMeanResidAfterHeteroExpo { get; private set; }
        public Double[,] IncdMeanResidAfterHeteroCalr { get; private set; }

        #endregion LOB Members

        /// <summary>
        /// _paid and _incd are created once per instance and never replaced, so callers may keep
        /// the objects returned by Paid and Incd. _owner supplies the classification data behind
        /// their Hetero and Outliers members.
        /// </summary>
        private readonly IResidualGraphDataSet _paid;
        private readonly IResidualGraphDataSet _incd;
        private readonly ODPBootstrap _owner;

        public IResidualGraphDataSet Paid { get { return _paid; } }
        public IResidualGraphDataSet Incd { get { return _incd; } }

        #region Constructors
        /// <summary>
        /// _owner stays null here. The wrappers' Hetero and Outliers read _owner.Paid or
        /// _owner.Incd when called, so they need an instance built by the other constructor.
        /// </summary>
        public ResidualGraphs()
        {
            _paid = new PaidSet(this, () => _owner.Paid);
            _incd = new IncdSet(this, () => _owner.Incd);

            _owner = null;
        }

        public ResidualGraphs(ODPBootstrap owner, Segment theMyLOB, Action<Table> initAction) 
            : base(theMyLOB, initAction)
        {
            // The lambdas read _owner when they are invoked, not when they are created. That is
            // why building the wrappers before _owner is assigned on the next line still works.
            _paid = new PaidSet(this, () => _owner.Paid);
            _incd = new IncdSet(this, () => _owner.Incd);

            this._owner = owner;

            SetToDefaultValues();
            this.CalculationsON = true;
        }
        #endregion Constructors

        #region Data Exchange Members

        #region Export To Excel Members

        protected override eDataObjectType _ExportID
        {
            get 
            {
                return eDataObjectType.Residual_Graphs;
            }
        }

        /// <summary>
        /// Returns true unconditionally, whatever the matrices contain.
        /// </summary>
        public override bool RenderToExcel()
        {
            return true;
        }
        #endregion Export To Excel Members

        #region Matlab Members

        /// <summary>
        /// Each override prefers the array built by UpdateDateArrays and falls back to the base
        /// value while that array is null. This happens before any plot data is loaded, or after
        /// RemoveServiceProvidedData has emptied the plots.
        /// </summary>
        public override double[] DevPeriods { get { return _devPeriods ?? base.DevPeriods; } }
        public override double[] AccSerialDates { get { return _accPeriods ?? base.AccSerialDates; } }
        public override double[] CalSerialDates { get { return _calPeriods ?? base.CalSerialDates; } }

        /// <summary>
        /// Writes all fourteen keys, each prefixed by Utilities.CreateLOBPrefix for the segment,
        /// then hands the dictionary to the base table. Only the four Devl matrices carry content,
        /// through N_ToMatrixString. The residual plot, Expo and Calr keys are still written, with
        /// an empty string, so every key is present in the dictionary.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string KeyPrefix = null;
            string KeyValue = null;

            //***Paid
            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidResPlots1";
            // PaidResPlots1 goes out empty like the Expo and Calr keys, although
            // LoadFromMatlabResults parses a matrix back from this key.
            KeyValue = "";
            KVPInfo.AddOrUpdate(KeyPrefix, KeyValue);

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidMeanResidPriorToHeteroDevl";
            // The Devl curves are the only matrices serialized here, and they are read back with
            // DoubleMatrixFromString.
            KeyValue = PaidMeanResidPriorToHeteroDevl.N_ToMatrixString();
            KVPInfo.AddOrUpdate(KeyPrefix, KeyValue);

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidMeanResidPriorToHeteroExpo";
            KeyValue = "";//***Export Not Needed But Here!";
            KVPInfo.AddOrUpdate(KeyPrefix, KeyValue);

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidMeanResidPriorToHeteroCalr";
            KeyValue = "";//***Export Not Needed But Here!";
            KVPInfo.AddOrUpdate(KeyPrefix, KeyValue);

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidMeanResidAfterHeteroDevl";
            KeyValue = PaidMeanResidAfterHeteroDevl.N_ToMatrixString();
            KVPInfo.AddOrUpdate(KeyPrefix, KeyValue);

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidMeanResidAfterHeteroExpo";
            KeyValue = "";//***Export Not Needed But Here!";
            KVPInfo.AddOrUpdate(KeyPrefix, KeyValue);

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidMeanResidAfterHeteroCalr";
            KeyValue = "";//***Export Not Needed But Here!";
            KVPInfo.AddOrUpdate(KeyPrefix, KeyValue);

            //***Incd
            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdResPlots1";
            KeyValue = "";//***Export Not Needed But Here!";
            KVPInfo.AddOrUpdate(KeyPrefix, KeyValue);

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdMeanResidPriorToHeteroDevl";
            KeyValue = IncdMeanResidPriorToHeteroDevl.N_ToMatrixString();
            KVPInfo.AddOrUpdate(KeyPrefix, KeyValue);

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdMeanResidPriorToHeteroExpo";
            KeyValue = "";//***Export Not Needed But Here!";
            KVPInfo.AddOrUpdate(KeyPrefix, KeyValue);

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdMeanResidPriorToHeteroCalr";
            KeyValue = "";//***Export Not Needed But Here!";
            KVPInfo.AddOrUpdate(KeyPrefix, KeyValue);

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdMeanResidAfterHeteroDevl";
            KeyValue = IncdMeanResidAfterHeteroDevl.N_ToMatrixString();
            KVPInfo.AddOrUpdate(KeyPrefix, KeyValue);

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdMeanResidAfterHeteroExpo";
            KeyValue = "";//***Export Not Needed But Here!";
            KVPInfo.AddOrUpdate(KeyPrefix, KeyValue);

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdMeanResidAfterHeteroCalr";
            KeyValue = "";//***Export Not Needed But Here!";
            KVPInfo.AddOrUpdate(KeyPrefix, KeyValue);

            // The base call comes after all fourteen keys are in place, and its result becomes
            // this method's result.
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Each of the fourteen keys is read only when present. An absent key leaves the current
        /// matrix as it was, so a partial result set updates only the matrices it names. Residual
        /// plots are parsed with N_FromMatrixString&lt;string&gt; and SpecialResidualPlotsConvert,
        /// Devl curves with DoubleMatrixFromString, and Expo and Calr curves with
        /// N_FromMatrixString&lt;string&gt; and SpecialConvert.
        /// </summary>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string KeyPrefix = null;
            String KeyValue = null;

            //***Paid
            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidResPlots1";
            // The ContainsKey check keeps the Dictionary indexer from throwing
            // KeyNotFoundException for keys the result set lacks.
            if (KVPInfo.ContainsKey(KeyPrefix))
            {
                KeyValue = KVPInfo[KeyPrefix];
                // The residual plot rows must keep development, accident and calendar values in
                // columns 0, 1 and 2, because UpdateDateArrays reads them from there.
                PaidResPlots1 = KeyValue.N_FromMatrixString<string>().SpecialResidualPlotsConvert();
            }

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidMeanResidPriorToHeteroDevl";
            if (KVPInfo.ContainsKey(KeyPrefix))
            {
                KeyValue = KVPInfo[KeyPrefix];
                this.PaidMeanResidPriorToHeteroDevl = KeyValue.DoubleMatrixFromString();
            }

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidMeanResidPriorToHeteroExpo";
            if (KVPInfo.ContainsKey(KeyPrefix))
            {
                KeyValue = KVPInfo[KeyPrefix];
                PaidMeanResidPriorToHeteroExpo = KeyValue.N_FromMatrixString<string>().SpecialConvert();
            }

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidMeanResidPriorToHeteroCalr";
            if (KVPInfo.ContainsKey(KeyPrefix))
            {
                KeyValue = KVPInfo[KeyPrefix];
                PaidMeanResidPriorToHeteroCalr = KeyValue.N_FromMatrixString<string>().SpecialConvert();
            }

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidMeanResidAfterHeteroDevl";
            if (KVPInfo.ContainsKey(KeyPrefix))
            {
                KeyValue = KVPInfo[KeyPrefix];
                this.PaidMeanResidAfterHeteroDevl = KeyValue.DoubleMatrixFromString();
            }

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidMeanResidAfterHeteroExpo";
            if (KVPInfo.ContainsKey(KeyPrefix))
            {
                KeyValue = KVPInfo[KeyPrefix];
                PaidMeanResidAfterHeteroExpo = KeyValue.N_FromMatrixString<string>().SpecialConvert();
            }

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "PaidMeanResidAfterHeteroCalr";
            if (KVPInfo.ContainsKey(KeyPrefix))
            {
                KeyValue = KVPInfo[KeyPrefix];
                PaidMeanResidAfterHeteroCalr = KeyValue.N_FromMatrixString<string>().SpecialConvert();
            }

            //***Incd
            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdResPlots1";
            if (KVPInfo.ContainsKey(KeyPrefix))
            {
                KeyValue = KVPInfo[KeyPrefix];
                IncdResPlots1 = KeyValue.N_FromMatrixString<string>().SpecialResidualPlotsConvert();
            }

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdMeanResidPriorToHeteroDevl";
            if (KVPInfo.ContainsKey(KeyPrefix))
            {
                KeyValue = KVPInfo[KeyPrefix];
                this.IncdMeanResidPriorToHeteroDevl = KeyValue.DoubleMatrixFromString();
            }

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdMeanResidPriorToHeteroExpo";
            if (KVPInfo.ContainsKey(KeyPrefix))
            {
                KeyValue = KVPInfo[KeyPrefix];
                IncdMeanResidPriorToHeteroExpo = KeyValue.N_FromMatrixString<string>().SpecialConvert();
            }

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdMeanResidPriorToHeteroCalr";
            if (KVPInfo.ContainsKey(KeyPrefix))
            {
                KeyValue = KVPInfo[KeyPrefix];
                IncdMeanResidPriorToHeteroCalr = KeyValue.N_FromMatrixString<string>().SpecialConvert();
            }

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdMeanResidAfterHeteroDevl";
            if (KVPInfo.ContainsKey(KeyPrefix))
            {
                KeyValue = KVPInfo[KeyPrefix];
                this.IncdMeanResidAfterHeteroDevl = KeyValue.DoubleMatrixFromString();
            }

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdMeanResidAfterHeteroExpo";
            if (KVPInfo.ContainsKey(KeyPrefix))
            {
                KeyValue = KVPInfo[KeyPrefix];
                IncdMeanResidAfterHeteroExpo = KeyValue.N_FromMatrixString<string>().SpecialConvert();
            }

            KeyPrefix = Utilities.CreateLOBPrefix(SegmentIndex) + "IncdMeanResidAfterHeteroCalr";
            if (KVPInfo.ContainsKey(KeyPrefix))
            {
                KeyValue = KVPInfo[KeyPrefix];
                IncdMeanResidAfterHeteroCalr = KeyValue.N_FromMatrixString<string>().SpecialConvert();
            }

            // Runs after every matrix is assigned and before the base call, so the period lists
            // already match the newly loaded residual plots when the base table runs.
            UpdateDateArrays();

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Replaces each non-null matrix with a zero-row matrix of the same column count; a null
        /// matrix stays null. For example, a 12-by-4 PaidResPlots1 becomes 0-by-4, so GetLength(1)
        /// still returns 4 while there are no points.
        /// </summary>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            if (PaidResPlots1 != null)
            {
                PaidResPlots1 = new double[0, PaidResPlots1.GetLength(1)];
            }
            if (PaidMeanResidPriorToHeteroDevl != null)
            {
                PaidMeanResidPriorToHeteroDevl = new double[0, PaidMeanResidPriorToHeteroDevl.GetLength(1)];
            }
            if (PaidMeanResidPriorToHeteroExpo != null)
            {
                PaidMeanResidPriorToHeteroExpo = new double[0, PaidMeanResidPriorToHeteroExpo.GetLength(1)];
            }
            if (PaidMeanResidPriorToHeteroCalr != null)
            {
                PaidMeanResidPriorToHeteroCalr = new double[0, PaidMeanResidPriorToHeteroCalr.GetLength(1)];
            }
            if (PaidMeanResidAfterHeteroDevl != null)
            {
                PaidMeanResidAfterHeteroDevl = new double[0, PaidMeanResidAfterHeteroDevl.GetLength(1)];
            }
            if (PaidMeanResidAfterHeteroExpo != null)
            {
                PaidMeanResidAfterHeteroExpo = new double[0, PaidMeanResidAfterHeteroExpo.GetLength(1)];
            }
            if (PaidMeanResidAfterHeteroCalr != null)
            {
                PaidMeanResidAfterHeteroCalr = new double[0, PaidMeanResidAfterHeteroCalr.GetLength(1)];
            }
            if (IncdResPlots1 != null)
            {
                IncdResPlots1 = new double[0, IncdResPlots1.GetLength(1)];
            }
            if (IncdMeanResidPriorToHeteroDevl != null)
            {
                IncdMeanResidPriorToHeteroDevl = new double[0, IncdMeanResidPriorToHeteroDevl.GetLength(1)];
            }
            if (IncdMeanResidPriorToHeteroExpo != null)
            {
                IncdMeanResidPriorToHeteroExpo = new double[0, IncdMeanResidPriorToHeteroExpo.GetLength(1)];
            }
            if (IncdMeanResidPriorToHeteroCalr != null)
            {
                IncdMeanResidPriorToHeteroCalr = new double[0, IncdMeanResidPriorToHeteroCalr.GetLength(1)];
            }
            if (IncdMeanResidAfterHeteroDevl != null)
            {
                IncdMeanResidAfterHeteroDevl = new double[0, IncdMeanResidAfterHeteroDevl.GetLength(1)];
            }
            if (IncdMeanResidAfterHeteroExpo != null)
            {
                IncdMeanResidAfterHeteroExpo = new double[0, IncdMeanResidAfterHeteroExpo.GetLength(1)];
            }
            if (IncdMeanResidAfterHeteroCalr != null)
            {
                IncdMeanResidAfterHeteroCalr = new double[0, IncdMeanResidAfterHeteroCalr.GetLength(1)];
            }

            // Both plot matrices now have zero rows or are null, so the period sets come out empty
            // and the three arrays become null. The period properties then return the base table's
            // values again.
            UpdateDateArrays();

            base.RemoveServiceProvidedData(includeAssumptions);
        }

        #endregion Matlab Members

        #region Saving and Loading Project Members

        /// <summary>
        /// Project data uses the same keys and parsers as the result set. A saved project therefore
        /// loads through LoadFromMatlabResults and gets the same period rebuild.
        /// </summary>
        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo,
            int SegmentIndex = ModelExtensions.NoneIndex)
        {
            return this.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }
        #endregion Saving and Loading Project Members

        #endregion Data Exchange Members

        /// <summary>
        /// Collects the distinct values of columns 0, 1 and 2 from both residual plot matrices into
        /// shared sets, so a period found in paid or incurred rows is listed once. For example,
        /// paid rows (1,10,11) and (2,10,12) plus the incurred row (1,11,12) give development
        /// {1,2}, accident {10,11} and calendar {11,12}.
        /// </summary>
        private void UpdateDateArrays()
        {
            var devPeriods = new HashSet<int>();
            var accPeriods = new HashSet<int>();
            var calPeriods = new HashSet<int>();

            LoadDates(PaidResPlots1, devPeriods, accPeriods, calPeriods);
            LoadDates(IncdResPlots1, devPeriods, accPeriods, calPeriods);

            _devPeriods = ToSortedArray(devPeriods);
            _accPeriods = ToSortedArray(accPeriods);
            _calPeriods = ToSortedArray(calPeriods);
        }

        /// <summary>
        /// Returns null rather than an empty array for an empty set, so the period properties fall
        /// back to the base values. HashSet enumeration order is not defined, hence the sort after
        /// copying: {3,1,2} becomes [1,2,3].
        /// </summary>
        private double[] ToSortedArray(HashSet<int> periods)
        {
            if (periods.Count == 0)
                return null;

            int i = 0;
            var result = new double[periods.Count];
            foreach (var devPeriod in periods)
                result[i++] = devPeriod;

            Array.Sort(result);
            return result;
        }

        /// <summary>
        /// Null matrices are skipped. Each row needs at least three columns, and further columns
        /// are ignored. The int cast truncates toward zero, so 2.7 and 2.2 both count as period 2.
        /// </summary>
        private void LoadDates(double[,] points, ISet<int> devPeriods, ISet<int> accPeriods, ISet<int> calPeriods)
        {
            if (points != null)
            {
                int numPoints = points.GetLength(0);
                for (int i = 0; i < numPoints; i++)
                {
                    devPeriods.Add((int)points[i, 0]);
                    accPeriods.Add((int)points[i, 1]);
                    calPeriods.Add((int)points[i, 2]);
                }
            }
        }

        /// <summary>
        /// Passes each of the fourteen matrices to the serializer under its own name.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Paid
            serializer.Serialize(() => PaidResPlots1, "_PaidResPlots1");
            serializer.Serialize(() => PaidMeanResidPriorToHeteroDevl, "_PaidMeanResidPriorToHeteroDevl");
            serializer.Serialize(() => PaidMeanResidPriorToHeteroExpo, "_PaidMeanResidPriorToHeteroExpo");
            serializer.Serialize(() => PaidMeanResidPriorToHeteroCalr, "_PaidMeanResidPriorToHeteroCalr");
            serializer.Serialize(() => PaidMeanResidAfterHeteroDevl, "_PaidMeanResidAfterHeteroDevl");
            serializer.Serialize(() => PaidMeanResidAfterHeteroExpo, "_PaidMeanResidAfterHeteroExpo");
            serializer.Serialize(() => PaidMeanResidAfterHeteroCalr, "_PaidMeanResidAfterHeteroCalr");
            // Incurred
            serializer.Serialize(() => IncdResPlots1, "_IncdResPlots1");
            serializer.Serialize(() => IncdMeanResidPriorToHeteroDevl, "_IncdMeanResidPriorToHeteroDevl");
            serializer.Serialize(() => IncdMeanResidPriorToHeteroExpo, "_IncdMeanResidPriorToHeteroExpo");
            serializer.Serialize(() => IncdMeanResidPriorToHeteroCalr, "_IncdMeanResidPriorToHeteroCalr");
            serializer.Serialize(() => IncdMeanResidAfterHeteroDevl, "_IncdMeanResidAfterHeteroDevl");
            serializer.Serialize(() => IncdMeanResidAfterHeteroExpo, "_IncdMeanResidAfterHeteroExpo");
            serializer.Serialize(() => IncdMeanResidAfterHeteroCalr, "_IncdMeanResidAfterHeteroCalr");

            // The period arrays are not serialized, so on load they are rebuilt from the restored
            // residual plots to keep DevPeriods, AccSerialDates and CalSerialDates in step with
            // them.
            if (isLoading)
            {
                UpdateDateArrays();
            }
        }

        /// <summary>
        /// Base for the paid and incurred wrappers. The stored accessor is invoked on every read of
        /// Hetero or Outliers, so those properties return what the accessor yields at that moment,
        /// not a value fixed at construction.
        /// </summary>
        public class GraphDataSet : TableWrapper<ResidualGraphs>
        {
            private readonly Func<IClassificationDataSet> _dataAccessor;

            public GraphDataSet(ResidualGraphs owner, string title, Func<IClassificationDataSet> dataAccessor)
                : base(owner, title)
            {
                _dataAccessor = dataAccessor;
            }

            public HeteroAdjGroupsTable Hetero { get { return _dataAccessor().HeteroAdjGroupsTable; } }
            public OutlierTable Outliers { get { return _dataAccessor().OutlierTable; } }
            public string CompositeTitle { get; set; }
            /// <summary>
            /// Fixed at false for every instance of either wrapper.
            /// </summary>
            public bool UsesAgeToAgeDevelopment { get { return false; } }
        }

        public class PaidSet : GraphDataSet, IResidualGraphDataSet
        {
            /// <summary>
            /// The title string contains a {0} format placeholder that is not filled here.
            /// </summary>
            public PaidSet(ResidualGraphs owner, Func<IClassificationDataSet> dataAccessor)
                : base(owner, "ODP Bootstrap Residual Graphs ({0} Hetero Adjustment) – Paid Loss", dataAccessor)
            {  }
            /// <summary>
            /// Each property forwards to the owner's current paid matrix on every read. Arrays
            /// replaced by a reload, by Serialize or by RemoveServiceProvidedData show up without
            /// rebuilding the wrapper.
            /// </summary>
            public double[,] ResPlots1 { get { return _owner.PaidResPlots1; } }
            public double[,] MeanResidPriorToHeteroDevl { get { return _owner.PaidMeanResidPriorToHeteroDevl; } }
            public double[,] MeanResidPriorToHeteroExpo { get { return _owner.PaidMeanResidPriorToHeteroExpo; } }
            public double[,] MeanResidPriorToHeteroCalr { get { return _owner.PaidMeanResidPriorToHeteroCalr; } }
            public double[,] MeanResidAfterHeteroDevl { get { return _owner.PaidMeanResidAfterHeteroDevl; } }
            public double[,] MeanResidAfterHeteroExpo { get { return _owner.PaidMeanResidAfterHeteroExpo; } }
            public double[,] MeanResidAfterHeteroCalr { get { return _owner.PaidMeanResidAfterHeteroCalr; } }
        }

        public class IncdSet : GraphDataSet, IResidualGraphDataSet
        {
            /// <summary>
            /// Same shape as PaidSet, with the incurred title.
            /// </summary>
            public IncdSet(ResidualGraphs owner, Func<IClassificationDataSet> dataAccessor)
                : base(owner, "ODP Bootstrap Residual Graphs ({0} Hetero Adjustment) – Incurred Loss", dataAccessor)
            {  }
            /// <summary>
            /// Same forwarding as PaidSet, but to the incurred matrices, so the two wrappers never
            /// share an array.
            /// </summary>
            public double[,] ResPlots1 { get { return _owner.IncdResPlots1; } }
            public double[,] MeanResidPriorToHeteroDevl { get { return _owner.IncdMeanResidPriorToHeteroDevl; } }
            public double[,] MeanResidPriorToHeteroExpo { get { return _owner.IncdMeanResidPriorToHeteroExpo; } }
            public double[,] MeanResidPriorToHeteroCalr { get { return _owner.IncdMeanResidPriorToHeteroCalr; } }
            public double[,] MeanResidAfterHeteroDevl { get { return _owner.IncdMeanResidAfterHeteroDevl; } }
            public double[,] MeanResidAfterHeteroExpo { get { return _owner.IncdMeanResidAfterHeteroExpo; } }
            public double[,] MeanResidAfterHeteroCalr { get { return _owner.IncdMeanResidAfterHeteroCalr; } }
        }
    }
}
