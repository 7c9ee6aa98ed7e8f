/*
 * Holds five scalar diagnostics of the GLM tail model as DataPart1 to DataPart5, labelled in order
 * by RowHdrPart. They are reset to NaN and loaded from a row vector in the results dictionary.
 * They are saved and restored as one five-element array under a fixed name. GetDataPart and
 * SetDataPart convert between that array and the five properties.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    using System.Diagnostics.CodeAnalysis;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SyvaLio;
    using Belnevan.Client.Common;

    public class GlmTailFactorDiagnostics : Triangle
    {
        /// <summary>
        /// Two empty header strings, built anew on each read.
        /// </summary>
        public string[] FakeHeader
        {
            get
            {
                return new List<string> { "", "" }.ToArray();
            }
        }
        /// <summary>
        /// Labels for DataPart1 to DataPart5 in that order; a new array is built on each read.
        /// </summary>
        public string[] RowHdrPart
        {
            get { return new List<string> { "Implied Unadjusted Exponential Decay Rate", "Implied Unadjusted Cumulative Tail Development Factor", "R-Squared", "Implied Adjusted Cumulative Tail Development Factor", "Weighted Average Adjustment Applied Factor" }.ToArray(); }
        }

        public double DataPart1 { get; set; }
        public double DataPart2 { get; set; }
        public double DataPart3 { get; set; }
        public double DataPart4 { get; set; }
        public double DataPart5 { get; set; }

        public GlmTailFactorDiagnostics()
        { }
        public GlmTailFactorDiagnostics(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            SetToDefaultValues();
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            if (isLoading == true)
            {
                // Loading starts from a five-element array and restores through SetDataPart, so
                // the stored array needs at least five entries.
                var tempDataPart = new double[5];
                serializer.Serialize(() => tempDataPart, "PaidGlmTailDiagnostics");
                SetDataPart(tempDataPart);
            }
            else
            {
                var tempDataPart = GetDataPart();
                serializer.Serialize(() => tempDataPart, "PaidGlmTailDiagnostics");
            }
        }

        public override bool LoadFromMatlabResults(Dictionary<String, String> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var Key = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "PaidGlmTailStats", true, true, true);
            if (KVPInfo.ContainsKey(Key))
            {
                // The row vector must hold at least five values; any beyond the fifth are ignored.
                var StringTriangle = (KVPInfo[Key]).N_FromRowVectorString<double>();
                this.SetDataPart(StringTriangle);
            }
            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }
        private double[] GetDataPart()
        {
            return new double[] { DataPart1, DataPart2, DataPart3, DataPart4, DataPart5 };
        }
        private void SetDataPart(double[] dataPart)
        {
            // Reads indexes 0 to 4, so a shorter array throws an IndexOutOfRangeException.
            DataPart1 = dataPart[0];
            DataPart2 = dataPart[1];
            DataPart3 = dataPart[2];
            DataPart4 = dataPart[3];
            DataPart5 = dataPart[4];
        }
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Resets all five values to NaN before the base removes its own data.
            SetToDefaultValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            var dataPart = new double[] { double.NaN, double.NaN, double.NaN, double.NaN, double.NaN };
            SetDataPart(dataPart);
        }

        protected override string InternalTitle
        {
            get
            {
                return "Tail Model Diagnostics";
            }
        }
    }
}
