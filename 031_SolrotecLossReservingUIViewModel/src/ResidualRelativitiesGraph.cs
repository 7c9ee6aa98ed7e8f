/*
 * Holds the relative standard deviation and relative range for each development age of a Mack
 * bootstrap paid-loss run, and exposes them as a joined matrix through
 * IClassificationDataSet.HeteroRelativities. Setting either array through its property rebuilds
 * the matrix and raises a change notification. SetGraphData lets derived classes store a
 * ready-made matrix without that rebuild. UsesHetero is always false.
 */
using System;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.Data.Net;
using System.Xml.Serialization;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class ResidualRelativitiesGraph : Table, ResidualRelativities.IClassificationDataSet, IResidualGraph
    {
        double[,] graphData;

        protected override string InternalTitle
        {
            get
            {
                return "Mack Bootstrap Residual Relativity Graphs – Paid Loss";
            }
        }

        public ResidualRelativitiesGraph()
        {
           
        }

        /// <summary>
        /// The reset runs here so a new graph starts with zero-filled data of length 10.
        /// </summary>
        public ResidualRelativitiesGraph (Segment segment, Action<Table> action)
            : base(segment, action)
        {
            this.RemoveServiceProvidedData(true);
        }

        public int[] DevAge
        {
            get
            {
                return _devAge;
            }
            set
            {
                _devAge = value;
                OnPropertyChanged("DevAge");
            }
        }

        public double[] RelativeRange
        {
            get
            {
                return _relativeRange;
            }
            set
            {
                _relativeRange = value;
                UpdateGraphData();
            }
        }

        public double[] RelativeStDev
        {
            get
            {
                return _relativeStDev;
            }
            set
            {
                _relativeStDev = value;
                UpdateGraphData();
            }
        }

        /// <summary>
        /// Writes the backing fields directly instead of using the property setters, so the matrix
        /// passed in is not replaced by UpdateGraphData. DevAge is refreshed only when a project
        /// structure is available; otherwise it keeps its previous value.
        /// </summary>
        protected void SetGraphData(double[,] data, double[] relativeStDev, double[] relativeRange)
        {
            _relativeStDev = relativeStDev;
            _relativeRange = relativeRange;
            this.graphData = data;

            if (this.ObjectManager.ProjectStructure != null)
            {
                this.DevAge = ObjectManager.ProjectStructure.LiveCalculations.DevAgeProcessor();
            }

            OnPropertyChanged("HeteroRelativities");
        }

        private void UpdateGraphData()
        {
            // Four columns, in the order standard deviation, range, standard deviation, range.
            this.graphData = JoinColumns(true, RelativeStDev, RelativeRange, RelativeStDev, RelativeRange);
            OnPropertyChanged("HeteroRelativities");
        }

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Ten zero ages and ten zero values for each array. RelativeStDev and RelativeRange
            // each rebuild the matrix through their setters.
            this.DevAge = new int[10];
            this.RelativeStDev = ArrayDefault.Generate(10, 0.0);
            this.RelativeRange = ArrayDefault.Generate(10, 0.0);
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        /// <summary>
        /// Only the three source arrays are stored; graphData is not written to the stream.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => DevAge);
            serializer.Serialize(() => RelativeStDev);
            serializer.Serialize(() => RelativeRange);
        }

        #region IClassificationDataSet Members

        double[,] ResidualRelativities.IClassificationDataSet.HeteroRelativities => this.graphData;

        bool ResidualRelativities.IClassificationDataSet.UsesHetero => false;

        #endregion IClassificationDataSet Members
        private double[] _relativeRange;
        private double[] _relativeStDev;
        private int[] _devAge;
    }
}
