/*
 * Holds the paid-loss residual matrices of a GLM fit for one segment and exposes them for graphing
 * and Excel export. Matrices arrive as text under segment-prefixed keys, from service results or
 * from saved project key-value pairs, and are parsed into two-dimensional double arrays. After
 * each load or deserialization, the first three columns of the residual plot matrix are reduced to
 * sorted distinct periods. Where any exist, these replace the base table's DevPeriods,
 * AccSerialDates and CalSerialDates. The nested PaidSet wraps this table and reads its properties
 * live, and callers reach it through the Paid property.
 */
using Solrotec.Data.Net;
using Solrotec.LossReserving.UI.ViewModel.Model;
using SyvaLio;
using System;
using System.Collections.Generic;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class GlmResidualGraphs : Table
    {
        /// <summary>
        /// Distinct sorted periods taken from PaidResPlots1, or null when it has no rows; null
        /// makes the period overrides below fall back to the base values.
        /// </summary>
        private double[] _devPeriods;
        private double[] _accPeriods;
        private double[] _calPeriods;
        /// <summary>
        /// Created once in each constructor and never replaced; PaidSet reads this table's matrix
        /// properties on every access instead of copying them.
        /// </summary>
        private readonly IGlmResidualGraphDataSet _paid;

        private readonly GLM _owner;

        /// <summary>
        /// Rows of at least three columns; columns 0, 1 and 2 feed the dev, acc and cal period sets
        /// in UpdateDateArrays.
        /// </summary>
        public double[,] PaidResPlots1 { get; private set; }

        public double[,] PaidMeanResidPriorToHeteroExpo { get; private set; }

        public double[,] PaidMeanResidAfterHeteroExpo { get; private set; }

        public double[,] PaidGlmMeanResidPriorToHeteroDevl { get; private set; }

        public double[,] PaidGlmMeanResidAfterHeteroDevl { get; private set; }

        public double[,] PaidGlmMeanResidPriorToHeteroCalr { get; private set; }

        public double[,] PaidGlmMeanResidAfterHeteroCalr { get; private set; }

        public IGlmResidualGraphDataSet Paid => _paid;

        public GlmResidualGraphs()
        {
            _paid = new PaidSet(this, () => _owner.Paid);
        }

        public GlmResidualGraphs(GLM owner, Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            // Building PaidSet before _owner is assigned does no harm, because the lambda reads
            // _owner only when it is invoked.
            _paid = new PaidSet(this, () => _owner.Paid);
            _owner = owner;
            this.SetToDefaultValues();
            CalculationsON = true;
        }

        protected override eDataObjectType _ExportID => eDataObjectType.Glm_Residual_Graphs;

        public override bool RenderToExcel()
        {
            return true;
        }

        /// <summary>
        /// Each override returns the periods found in the residual plot data when there are any,
        /// and otherwise the base table's own array.
        /// </summary>
        public override double[] DevPeriods => _devPeriods ?? base.DevPeriods;
        public override double[] AccSerialDates => _accPeriods ?? base.AccSerialDates;
        public override double[] CalSerialDates => _calPeriods ?? base.CalSerialDates;

        /// <summary>
        /// Each of the seven matrices is looked up under the segment prefix plus a fixed name. A
        /// missing key leaves that property holding its previous value, so a partial result set
        /// updates only what it carries. Only the residual plot matrix goes through
        /// SpecialResidualPlotsConvert; the six mean-residual matrices go through SpecialConvert.
        /// </summary>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string key = null;
            string matrixText = null;

            key = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "PaidGlmResPlots1";
            if (KVPInfo.ContainsKey(key))
            {
                matrixText = KVPInfo[key];
                PaidResPlots1 = Belnevan.Client.Common.ConvertSpecial.SpecialResidualPlotsConvert(matrixText.N_FromMatrixString<double>());
            }

            key = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "PaidGlmMeanResidPriorToHeteroExpo";
            if (KVPInfo.ContainsKey(key))
            {
                matrixText = KVPInfo[key];
                PaidMeanResidPriorToHeteroExpo = Belnevan.Client.Common.ConvertSpecial.SpecialConvert(matrixText.N_FromMatrixString<double>());
            }

            key = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "PaidGlmMeanResidAfterHeteroExpo";
            if (KVPInfo.ContainsKey(key))
            {
                matrixText = KVPInfo[key];
                PaidMeanResidAfterHeteroExpo = Belnevan.Client.Common.ConvertSpecial.SpecialConvert(matrixText.N_FromMatrixString<double>());
            }

            key = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "PaidGlmMeanResidPriorToHeteroDevl";
            if (KVPInfo.ContainsKey(key))
            {
                matrixText = KVPInfo[key];
                PaidGlmMeanResidPriorToHeteroDevl = Belnevan.Client.Common.ConvertSpecial.SpecialConvert(matrixText.N_FromMatrixString<double>());
            }

            key = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "PaidGlmMeanResidAfterHeteroDevl";
            if (KVPInfo.ContainsKey(key))
            {
                matrixText = KVPInfo[key];
                PaidGlmMeanResidAfterHeteroDevl = Belnevan.Client.Common.ConvertSpecial.SpecialConvert(matrixText.N_FromMatrixString<double>());
            }

            key = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "PaidGlmMeanResidPriorToHeteroCalr";
            if (KVPInfo.ContainsKey(key))
            {
                matrixText = KVPInfo[key];
                PaidGlmMeanResidPriorToHeteroCalr = Belnevan.Client.Common.ConvertSpecial.SpecialConvert(matrixText.N_FromMatrixString<double>());
            }

            key = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "PaidGlmMeanResidAfterHeteroCalr";
            if (KVPInfo.ContainsKey(key))
            {
                matrixText = KVPInfo[key];
                PaidGlmMeanResidAfterHeteroCalr = Belnevan.Client.Common.ConvertSpecial.SpecialConvert(matrixText.N_FromMatrixString<double>());
            }

            // Periods are rebuilt before the base load, so they reflect the newly parsed
            // PaidResPlots1 whatever the base returns.
            UpdateDateArrays();
            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Each non-null matrix is replaced by one with zero rows but the same column count, so
        /// consumers still see its width; null matrices stay null.
        /// </summary>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            if (PaidResPlots1 != null)
                PaidResPlots1 = new double[0, PaidResPlots1.GetLength(1)];
            if (PaidMeanResidPriorToHeteroExpo != null)
                PaidMeanResidPriorToHeteroExpo = new double[0, PaidMeanResidPriorToHeteroExpo.GetLength(1)];
            if (PaidMeanResidAfterHeteroExpo != null)
                PaidMeanResidAfterHeteroExpo = new double[0, PaidMeanResidAfterHeteroExpo.GetLength(1)];
            if (PaidGlmMeanResidPriorToHeteroDevl != null)
                PaidGlmMeanResidPriorToHeteroDevl = new double[0, PaidGlmMeanResidPriorToHeteroDevl.GetLength(1)];
            if (PaidGlmMeanResidAfterHeteroDevl != null)
                PaidGlmMeanResidAfterHeteroDevl = new double[0, PaidGlmMeanResidAfterHeteroDevl.GetLength(1)];
            if (PaidGlmMeanResidPriorToHeteroCalr != null)
                PaidGlmMeanResidPriorToHeteroCalr = new double[0, PaidGlmMeanResidPriorToHeteroCalr.GetLength(1)];
            if (PaidGlmMeanResidAfterHeteroCalr != null)
                PaidGlmMeanResidAfterHeteroCalr = new double[0, PaidGlmMeanResidAfterHeteroCalr.GetLength(1)];
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project key-value pairs use the same keys as service results, so both go through one
            // parser and both rebuild the periods.
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Only PaidResPlots1 contributes periods; the mean-residual matrices are not scanned.
        /// Example: rows (1, 5, 6), (2, 5, 7) and (1, 6, 7) give DevPeriods {1, 2}, AccSerialDates
        /// {5, 6} and CalSerialDates {6, 7}.
        /// </summary>
        private void UpdateDateArrays()
        {
            var devPeriods = new HashSet<int>();
            var accPeriods = new HashSet<int>();
            var calPeriods = new HashSet<int>();

            LoadDates(PaidResPlots1, devPeriods, accPeriods, calPeriods);

            _devPeriods = ToSortedArray(devPeriods);
            _accPeriods = ToSortedArray(accPeriods);
            _calPeriods = ToSortedArray(calPeriods);
        }

        /// <summary>
        /// HashSet enumeration order is unspecified, hence the sort. An empty set yields null
        /// rather than an empty array, so the period overrides defer to the base.
        /// </summary>
        private double[] ToSortedArray(HashSet<int> periods)
        {
            if (periods.Count == 0)
            {
                return null;
            }

            var i = 0;
            var dates = new double[periods.Count];
            foreach (var period in periods)
            {
                dates[i++] = period;
            }
            Array.Sort(dates);
            return dates;
        }

        private void LoadDates(double[,] points, ISet<int> devPeriods,
            ISet<int> accPeriods, ISet<int> calPeriods)
        {
            if (points != null)
            {
                var n = points.GetLength(0);
                for (var i = 0; i < n; ++i)
                {
                    // The (int) cast truncates toward zero, so 2.9 and 2.1 both count as period 2,
                    // and the sets collapse duplicates. A null matrix adds nothing and leaves all
                    // three sets empty.
                    devPeriods.Add((int)points[i, 0]);
                    accPeriods.Add((int)points[i, 1]);
                    calPeriods.Add((int)points[i, 2]);
                }
            }
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Paid Residual Graphs
            serializer.Serialize(() => PaidResPlots1);
            serializer.Serialize(() => PaidMeanResidPriorToHeteroExpo);
            serializer.Serialize(() => PaidMeanResidAfterHeteroExpo);
            serializer.Serialize(() => PaidGlmMeanResidPriorToHeteroDevl);
            serializer.Serialize(() => PaidGlmMeanResidAfterHeteroDevl);
            serializer.Serialize(() => PaidGlmMeanResidPriorToHeteroCalr);
            serializer.Serialize(() => PaidGlmMeanResidAfterHeteroCalr);

            // The period arrays are not serialized themselves, so on load they are rebuilt from
            // the restored residual plot matrix.
            if (isLoading)
            {
                UpdateDateArrays();
            }
        }

        public class GlmGraphDataSet : TableWrapper<GlmResidualGraphs>
        {
            /// <summary>
            /// Supplied by the owning table; for PaidSet it returns the GLM owner's Paid data when
            /// invoked.
            /// </summary>
            private readonly Func<IClassificationDataSet> _dataAccessor;

            public GlmGraphDataSet(GlmResidualGraphs owner, string title,
                Func<IClassificationDataSet> dataAccessor)
                : base(owner, title)
            {
                _dataAccessor = dataAccessor;
            }

            public string CompositeTitle { get; set; }

            public bool UsesAgeToAgeDevelopment => false;
        }

        /// <summary>
        /// Exposes the paid matrices through IGlmResidualGraphDataSet. Each property forwards to
        /// the owner on every read, so an owner array replaced by a reload or by
        /// RemoveServiceProvidedData is seen at once without rebuilding this wrapper.
        /// </summary>
        public class PaidSet : GlmGraphDataSet, IGlmResidualGraphDataSet, ICanGetSegment
        {
            public PaidSet(GlmResidualGraphs owner, Func<IClassificationDataSet> dataAccessor)
                : base(owner, "GLM Residual Plot - Paid Loss", dataAccessor)
            {
            }

            public double[,] ResPlots1 => _owner.PaidResPlots1;

            public double[,] MeanResidPriorToHeteroExpo => _owner.PaidMeanResidPriorToHeteroExpo;

            public double[,] MeanResidAfterHeteroExpo => _owner.PaidMeanResidAfterHeteroExpo;

            public double[,] MeanResidPriorToHeteroDevl => _owner.PaidGlmMeanResidPriorToHeteroDevl;

            public double[,] MeanResidAfterHeteroDevl => _owner.PaidGlmMeanResidAfterHeteroDevl;

            public double[,] MeanResidPriorToHeteroCalr => _owner.PaidGlmMeanResidPriorToHeteroCalr;

            public double[,] MeanResidAfterHeteroCalr => _owner.PaidGlmMeanResidAfterHeteroCalr;

            /// <summary>
            /// Lets callers that only hold the data set find the owning table's segment through
            /// ICanGetSegment.
            /// </summary>
            public Segment Segment => _owner.SegmentOwner;
        }
    }
}
