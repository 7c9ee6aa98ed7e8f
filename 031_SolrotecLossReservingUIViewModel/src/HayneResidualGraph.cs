/*
 * Holds Hayne MLE residual data as parallel one-dimensional arrays and builds the matrices that
 * IResidualGraphDataSet consumers plot. Data arrives through UpdateData, UpdateDates,
 * serialization or the zero-filled reset, and each path ends by rebuilding the plot matrix, the
 * mean-residual matrices, or both with JoinColumns, then raising property-change notifications.
 * The distinct integer periods found in the per-point arrays override the base table's axes,
 * unless they hold nothing or only zero. No separate after-adjustment data is kept, so the "prior"
 * and "after" members return the same matrices, and the heteroscedasticity table is null.
 */
using Prirebex.Model.ReservePro;
using Solrotec.Data.Net;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Newtonsoft.Json;
using SyvaLio;
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class HayneResidualGraph : Table, IResidualGraphDataSet
    {
        private readonly OutlierTable _outlierTable;
        private double[,] plotData;
        private double[,] meanDevl;
        private double[,] meanExpo;
        private double[,] meanCalr;

        protected override string InternalTitle
        {
            get
            {
                // The title combines the sub-model name and analysis supplied by the base table.
                return $"Hayne MLE Residual Graphs – {GetSubModelName(false)}, {GetAnalysis(false)}";
            }
        }

        public HayneResidualGraph(Segment segment, Action<Table> action, OutlierTable outlierTable)
           : base(segment, action)
        {
            _outlierTable = outlierTable;
            // Called from the constructor so the arrays and matrices are already filled with zero
            // data before any real results arrive.
            this.RemoveServiceProvidedData(true);
        }

        public double[] DevlPer { get; set; }

        public double[] ExpoPer { get; set; }

        public double[] CalrPer { get; set; }

        public double[] PredIncTri { get; set; }

        public double[] Residuals { get; set; }

        public double[] DevDate { get; set; }

        public double[] AccDate { get; set; }

        public double[] CalDate { get; set; }

        public double[] MeanResidDevl { get; set; }

        public double[] MeanResidExpo { get; set; }

        public double[] MeanResidCalr { get; set; }

        public bool UsesAgeToAgeDevelopment { get; protected set; }

        private double[] _expoPer;
        private double[] _calPer;
        private double[] _devPer;

        /// <summary>
        /// These fall back to the base axes while the per-point arrays hold no periods or only
        /// zeros, as after a reset.
        /// </summary>
        public override double[] AccSerialDates => _expoPer ?? base.AccSerialDates;

        public override double[] CalSerialDates => _calPer ?? base.CalSerialDates;

        public override double[] DevPeriods => _devPer ?? base.DevPeriods;

        private void UpdatePeriods()
        {
            _expoPer = GetUniqueValues(ExpoPer);
            _calPer = GetUniqueValues(CalrPer);
            _devPer = GetUniqueValues(DevlPer);
        }

        /// <summary>
        /// Truncates each value to int and keeps the distinct values in ascending order. For
        /// example, [2.0, 1.7, 2.0, 3.0] gives [1, 2, 3]. Null is returned for a null or empty
        /// input, and for input whose only distinct value is 0, such as the zero-filled arrays from
        /// RemoveServiceProvidedData.
        /// </summary>
        private double[] GetUniqueValues(double[] expoPer)
        {
            if (expoPer == null || expoPer.Length == 0)
            {
                return null;
            }
            var periods = new SortedSet<int>();
            for (var i = 0; i < expoPer.Length; ++i)
            {
                periods.Add((int)expoPer[i]);
            }
            return periods.Count == 1 && periods.Min == 0 ? null :
                periods.Select(x => (double)x).ToArray();
        }

        /// <summary>
        /// Maps the four Hayne method types (BQ, CC, CL, HC), each paired with Severity or
        /// Frequency, to one of eight export ids; any other pairing returns Not_Set.
        /// </summary>
        protected override eDataObjectType _ExportID
        {
            get
            {
                eDataObjectType type = eDataObjectType.Not_Set;
                if (this.TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && this.TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    type = eDataObjectType.Hayne_BQ_Severity_ResidualGraph;
                }
                else if (this.TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && this.TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    type = eDataObjectType.Hayne_BQ_Frequency_ResidualGraph;
                }
                else if (this.TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && this.TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    type = eDataObjectType.Hayne_CC_Severity_ResidualGraph;
                }
                else if (this.TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && this.TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    type = eDataObjectType.Hayne_CC_Frequency_ResidualGraph;
                }
                else if (this.TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && this.TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    type = eDataObjectType.Hayne_CL_Severity_ResidualGraph;
                }
                else if (this.TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && this.TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    type = eDataObjectType.Hayne_CL_Frequency_ResidualGraph;
                }
                else if (this.TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && this.TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    type = eDataObjectType.Hayne_HC_Severity_ResidualGraph;
                }
                else if (this.TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && this.TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    type = eDataObjectType.Hayne_HC_Frequency_ResidualGraph;
                }

                return type;
            }
        }

        /// <summary>
        /// Periods are refreshed first so the axis overrides match the new points before listeners
        /// react to the change notification.
        /// </summary>
        protected void UpdateGraphData()
        {
            UpdatePeriods();
            // Six columns: development, exposure and calendar periods, predicted value, then
            // residuals twice. The period columns are in the same order GlmResidualGraphs reads
            // from its own residual-plot matrix.
            plotData = this.JoinColumns(false, DevlPer, ExpoPer, CalrPer, PredIncTri, Residuals, Residuals);
            OnPropertyChanged("ResPlots1");
            UpdateMeanData();
        }

        /// <summary>
        /// Pairs each date array with its mean-residual array to make a two-column matrix.
        /// </summary>
        private void UpdateMeanData()
        {
            meanCalr = this.JoinColumns(false, CalDate, MeanResidCalr);
            OnPropertyChanged("MeanResidPriorToHeteroCalr");
            OnPropertyChanged("MeanResidAfterHeteroCalr");

            meanDevl = this.JoinColumns(false, DevDate, MeanResidDevl);
            OnPropertyChanged("MeanResidPriorToHeteroDevl");
            OnPropertyChanged("MeanResidAfterHeteroCalr");

            meanExpo = this.JoinColumns(false, AccDate, MeanResidExpo);
            OnPropertyChanged("MeanResidPriorToHeteroCalr");
            OnPropertyChanged("MeanResidAfterHeteroCalr");

            // An empty property name tells INotifyPropertyChanged listeners that every property
            // may have changed.
            OnPropertyChanged("");
        }

        /// <summary>
        /// Only the eleven source arrays are stored. The joined matrices and period overrides are
        /// rebuilt afterwards on both save and load.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => DevlPer);
            serializer.Serialize(() => ExpoPer);
            serializer.Serialize(() => CalrPer);
            serializer.Serialize(() => PredIncTri);
            serializer.Serialize(() => Residuals);

            serializer.Serialize(() => DevDate);
            serializer.Serialize(() => AccDate);
            serializer.Serialize(() => CalDate);
            serializer.Serialize(() => MeanResidDevl);
            serializer.Serialize(() => MeanResidExpo);
            serializer.Serialize(() => MeanResidCalr);

            UpdateGraphData();
        }

        /// <summary>
        /// Placeholder sizes: 55 values for each per-point array and 10 for each date or mean
        /// array, all zero. Because the per-point arrays are all zero, the period overrides become
        /// null and the base axes are used.
        /// </summary>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            Func<double[]> x = () => ArrayDefault.Generate(55, 0.0);
            Func<double[]> y = () => ArrayDefault.Generate(10, 0.0);

            DevlPer = x();
            ExpoPer = x();
            CalrPer = x();
            PredIncTri = x();
            Residuals = x();

            DevDate = y();
            AccDate = y();
            CalDate = y();
            MeanResidDevl = y();
            MeanResidExpo = y();
            MeanResidCalr = y();

            UpdateGraphData();

            base.RemoveServiceProvidedData(includeAssumptions);
        }

        #region IResidualGraphDataSet Members

        /// <summary>
        /// Both the prior and after members below return the same matrix for each axis.
        /// </summary>
        double[,] IResidualGraphDataSet.ResPlots1 => plotData;

        double[,] IResidualGraphDataSet.MeanResidPriorToHeteroDevl => meanDevl;

        double[,] IResidualGraphDataSet.MeanResidPriorToHeteroExpo => meanExpo;

        double[,] IResidualGraphDataSet.MeanResidPriorToHeteroCalr => meanCalr;

        double[,] IResidualGraphDataSet.MeanResidAfterHeteroDevl => meanDevl;

        double[,] IResidualGraphDataSet.MeanResidAfterHeteroExpo => meanExpo;

        double[,] IResidualGraphDataSet.MeanResidAfterHeteroCalr => meanCalr;

        HeteroAdjGroupsTable IResidualGraphDataSet.Hetero => null;

        OutlierTable IResidualGraphDataSet.Outliers => _outlierTable;

        #endregion IResidualGraphDataSet Members

        /// <summary>
        /// Replaces the per-point and mean-residual arrays but not the date arrays, which are set
        /// through UpdateDates; the full rebuild at the end regenerates all four matrices.
        /// </summary>
        public void UpdateData(double[] devlPer, double[] expoPer, double[] calrPer,
            double[] predIncTri, double[] residuals, double[] meanResidDevl,
            double[] meanResidExpo, double[] meanResidCalr)
        {
            DevlPer = devlPer;
            ExpoPer = expoPer;
            CalrPer = calrPer;
            PredIncTri = predIncTri;
            Residuals = residuals;
            MeanResidDevl = meanResidDevl;
            OnPropertyChanged("MeanResidDevl");
            MeanResidExpo = meanResidExpo;
            OnPropertyChanged("MeanResidExpo");
            MeanResidCalr = meanResidCalr;
            OnPropertyChanged("MeanResidCalr");
            UpdateGraphData();
        }

        /// <summary>
        /// Rebuilds only the mean-residual matrices. The plot matrix is unchanged because its
        /// source arrays are not touched here.
        /// </summary>
        public void UpdateDates(double[] devDate, double[] accDate, double[] calDate)
        {
            DevDate = devDate;
            AccDate = accDate;
            CalDate = calDate;
            UpdatePeriods();
            UpdateMeanData();
        }
    }
}
