/*
 * Holds the fifteen goodness-of-fit statistics of the paid GLM as one table, with labels,
 * serialization and loading from engine results. Loading looks up each statistic in a results
 * dictionary under a segment-derived prefix plus the property's own name, parses it to a double,
 * and then runs the base table's loader. Serialization handles the same fifteen values in one
 * fixed order, so stored data is read back into the same properties.
 */
using System;
using System.Collections.Generic;
using Belnevan.Client.Common;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Goodness-of-fit diagnostics of the paid GLM: one value per statistic, in the order of
    /// <see cref="RowHdrPart"/>. Each value is read from the result key of its own name.
    /// </summary>
    public class GlmModelFitDiagnostics : Table
    {
        public GlmModelFitDiagnostics()
        {
        }

        /// <summary>
        /// After the base constructor runs, SetToDefaultValues is called; the parameterless
        /// constructor skips that call.
        /// </summary>
        public GlmModelFitDiagnostics(Segment segment, Action<Table> initAction) : base(segment, initAction)
        {
            SetToDefaultValues();
        }

        public override string TopLeftCorner => "Diagnostic";

        public string TopRightCorner => "Value";

        /// <summary>
        /// A new array is built on every read, and position i labels the property declared in
        /// position i. For example, index 5, "AIC", goes with PaidGlmAIC.
        /// </summary>
        public string[] RowHdrPart => new[]
        {
            "Number of Parameters",
            "Degrees of Freedom",
            "Dispersion",
            "Mean Squared Error",
            "Deviance",
            "AIC",
            "BIC",
            "GCV",
            "SSE",
            "SSR",
            "SST",
            "F Statistic",
            "P Value",
            "R-Squared (Ordinary)",
            "R-Squared (Adjusted)"
        };

        public double PaidGlmNumParameters { get; set; }
        public double PaidGlmDof { get; set; }
        public double PaidGlmDispersion { get; set; }
        public double PaidGlmMSE { get; set; }
        public double PaidGlmDeviance { get; set; }
        public double PaidGlmAIC { get; set; }
        public double PaidGlmBIC { get; set; }
        public double PaidGlmGCV { get; set; }
        public double PaidGlmSSE { get; set; }
        public double PaidGlmSSR { get; set; }
        public double PaidGlmSST { get; set; }
        public double PaidGlmF { get; set; }
        public double PaidGlmP { get; set; }
        public double PaidGlmRsqOrd { get; set; }
        public double PaidGlmRsqAdj { get; set; }

        protected override eDataObjectType _ExportID => eDataObjectType.Glm_Model_Fit_Diagnostics;

        protected override string InternalTitle => "GLM Model Fit Diagnostics – Paid Loss";

        /// <summary>
        /// Each value is passed under an empty name, so only the call order links stored data to a
        /// property. Reordering, adding or removing a call shifts every value after it when
        /// loading.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => PaidGlmNumParameters, "");
            serializer.Serialize(() => PaidGlmDof, "");
            serializer.Serialize(() => PaidGlmDispersion, "");
            serializer.Serialize(() => PaidGlmMSE, "");
            serializer.Serialize(() => PaidGlmDeviance, "");
            serializer.Serialize(() => PaidGlmAIC, "");
            serializer.Serialize(() => PaidGlmBIC, "");
            serializer.Serialize(() => PaidGlmGCV, "");
            serializer.Serialize(() => PaidGlmSSE, "");
            serializer.Serialize(() => PaidGlmSSR, "");
            serializer.Serialize(() => PaidGlmSST, "");
            serializer.Serialize(() => PaidGlmF, "");
            serializer.Serialize(() => PaidGlmP, "");
            serializer.Serialize(() => PaidGlmRsqOrd, "");
            serializer.Serialize(() => PaidGlmRsqAdj, "");
        }

        /// <summary>
        /// A missing key leaves its value as it was.
        /// </summary>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Each key is this prefix followed by the property name, so the prefix picks which
            // segment's results are read.
            var prefix = Utilities.CreateLOBPrefix(SegmentIndex);

            // Captures the prefix and the dictionary. A present key is parsed with StringToDouble;
            // an absent key returns the current value unchanged.
            double Read(string name, double current)
            {
                return KVPInfo.TryGetValue(prefix + name, out var text) ? text.StringToDouble() : current;
            }

            // nameof makes each property's name the key it is read from, so renaming a property
            // changes the result key it expects.
            PaidGlmNumParameters = Read(nameof(PaidGlmNumParameters), PaidGlmNumParameters);
            PaidGlmDof = Read(nameof(PaidGlmDof), PaidGlmDof);
            PaidGlmDispersion = Read(nameof(PaidGlmDispersion), PaidGlmDispersion);
            PaidGlmMSE = Read(nameof(PaidGlmMSE), PaidGlmMSE);
            PaidGlmDeviance = Read(nameof(PaidGlmDeviance), PaidGlmDeviance);
            PaidGlmAIC = Read(nameof(PaidGlmAIC), PaidGlmAIC);
            PaidGlmBIC = Read(nameof(PaidGlmBIC), PaidGlmBIC);
            PaidGlmGCV = Read(nameof(PaidGlmGCV), PaidGlmGCV);
            PaidGlmSSE = Read(nameof(PaidGlmSSE), PaidGlmSSE);
            PaidGlmSSR = Read(nameof(PaidGlmSSR), PaidGlmSSR);
            PaidGlmSST = Read(nameof(PaidGlmSST), PaidGlmSST);
            PaidGlmF = Read(nameof(PaidGlmF), PaidGlmF);
            PaidGlmP = Read(nameof(PaidGlmP), PaidGlmP);
            PaidGlmRsqOrd = Read(nameof(PaidGlmRsqOrd), PaidGlmRsqOrd);
            PaidGlmRsqAdj = Read(nameof(PaidGlmRsqAdj), PaidGlmRsqAdj);

            // The statistics are set before the base loader runs, and its return value is passed
            // back as this method's result.
            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }
    }
}
