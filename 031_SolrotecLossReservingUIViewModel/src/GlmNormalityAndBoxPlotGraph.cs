/*
 * Holds the statistics behind the GLM normality and box-plot graphs for one segment. These cover
 * line coordinates, counts, p-values and R-squared for the prior and after fits, plus box-plot
 * matrices, information criteria, distribution parameters, residual sums of squares and a scale
 * parameter. ResetValues gives every property an empty default at construction and when service
 * data is removed. LoadFromMatlabResults overwrites only the properties whose prefixed key is
 * present and leaves the rest as they were. Serialize writes the normality and box-plot values,
 * then hands over to the base class.
 */
using System.Collections.Generic;
using System.ComponentModel;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class GlmNormalityAndBoxPlotGraph : Table, Normality.IClassificationDataSet, INotifyPropertyChanged
    {
        /// <summary>
        /// The base gets a no-op init action; ResetValues then gives every property a non-null
        /// default.
        /// </summary>
        public GlmNormalityAndBoxPlotGraph(Segment segment)
            :base(segment, _ => { })
        {
            ResetValues();
        }

        // Normality and Box Plot Graphs
        public double[] NormDataAfterLineEnd1 { get; private set; }

        public double[] NormDataAfterLineEnd2 { get; private set; }

        /// <summary>
        /// X and Y series for the after normality plot, each parsed from a column-vector string.
        /// </summary>
        public double[] NormDataAfterLineX { get; private set; }

        public double[] NormDataAfterLineY { get; private set; }

        /// <summary>
        /// Stays 0 until results supply a count.
        /// </summary>
        public int NormDataAfterN { get; private set; }

        /// <summary>
        /// Stays NaN until results supply a value, like the other after-fit scalars.
        /// </summary>
        public double NormDataAfterPValue { get; private set; }

        public double NormDataAfterRSqr { get; private set; }

        /// <summary>
        /// Prior-fit counterparts of the after normality values, loaded from keys of the same
        /// shape.
        /// </summary>
        public double[] NormDataPriorLineEnd1 { get; private set; }

        public double[] NormDataPriorLineEnd2 { get; private set; }

        public double[] NormDataPriorLineX { get; private set; }

        public double[] NormDataPriorLineY { get; private set; }

        public int NormDataPriorN { get; private set; }

        public double NormDataPriorPValue { get; private set; }

        public double NormDataPriorRSqr { get; private set; }

        /// <summary>
        /// Box-plot data arrives as matrix strings, unlike the vector-based normality series.
        /// </summary>
        public double[,] BoxAfterOutlierList { get; private set; }

        public double[,] BoxAfterPlotInfo { get; private set; }

        public double[,] BoxPriorOutlierList { get; private set; }

        public double[,] BoxPriorPlotInfo { get; private set; }

        /// <summary>
        /// The information criteria, fit parameters, RSS values and scale parameter are scalars
        /// parsed with N_ToDouble.
        /// </summary>
        public double AicPrior { get; private set; }

        public double BicPrior { get; private set; }

        public double AicAfter { get; private set; }

        public double BicAfter { get; private set; }

        public double PriorMu { get; private set; }

        public double PriorSigma { get; private set; }

        public double AfterMu { get; private set; }

        public double AfterSigma { get; private set; }

        public double PriorRSS { get; private set; }

        public double AfterRSS { get; private set; }

        public double ScaleParameter { get; private set; }

        // this data is kind of a mixed bag
        // all sorts of parameters get crossed across the Glm module into this class (hacky-hacky)
        // mixed in with some other data retrieved by matlab pieces
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Maps each short key to a setter that parses the string and assigns it. Column-vector
            // strings become double[], matrix strings become double[,], and scalars become int or
            // double. Loading a new property means adding one entry here.
            var introspector = new Dictionary<string, System.Action<string>>
            {
                {"NormDataPriorLineEnd1", v => NormDataPriorLineEnd1 = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(v)},
                {"NormDataPriorLineEnd2", v => NormDataPriorLineEnd2 = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(v)},
                {"NormDataPriorLineX", v => NormDataPriorLineX = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(v)},
                {"NormDataPriorLineY", v => NormDataPriorLineY = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(v)},
                {"NormDataPriorN", v => NormDataPriorN = NovusTypeConversions.N_ToInt(v)},
                {"NormDataPriorPValue", v => NormDataPriorPValue = NovusTypeConversions.N_ToDouble(v)},
                {"NormDataPriorRSqr", v => NormDataPriorRSqr = NovusTypeConversions.N_ToDouble(v)},
                {"NormDataAfterLineEnd1", v => NormDataAfterLineEnd1 = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(v)},
                {"NormDataAfterLineEnd2", v => NormDataAfterLineEnd2 = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(v)},
                {"NormDataAfterLineX", v => NormDataAfterLineX = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(v)},
                {"NormDataAfterLineY", v => NormDataAfterLineY = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(v)},
                {"NormDataAfterN", v => NormDataAfterN = NovusTypeConversions.N_ToInt(v)},
                {"NormDataAfterPValue", v => NormDataAfterPValue = NovusTypeConversions.N_ToDouble(v)},
                {"NormDataAfterRSqr", v => NormDataAfterRSqr = NovusTypeConversions.N_ToDouble(v)},
                {"BoxPriorOutlierList", v => BoxPriorOutlierList = CalsavexMatlabFormatConversions.DoubleMatrixFromString(v)},
                {"BoxPriorPlotInfo", v => BoxPriorPlotInfo = CalsavexMatlabFormatConversions.DoubleMatrixFromString(v)},
                {"BoxAfterOutlierList", v => BoxAfterOutlierList = CalsavexMatlabFormatConversions.DoubleMatrixFromString(v)},
                {"BoxAfterPlotInfo", v => BoxAfterPlotInfo = CalsavexMatlabFormatConversions.DoubleMatrixFromString(v)},

                {"AicPrior", v => AicPrior = NovusTypeConversions.N_ToDouble(v)},
                {"BicPrior", v => BicPrior = NovusTypeConversions.N_ToDouble(v)},
                {"AicAfter", v => AicAfter = NovusTypeConversions.N_ToDouble(v)},
                {"BicAfter", v => BicAfter = NovusTypeConversions.N_ToDouble(v)},
                {"PriorMu", v => PriorMu = NovusTypeConversions.N_ToDouble(v)},
                {"PriorSigma", v => PriorSigma = NovusTypeConversions.N_ToDouble(v)},
                {"AfterMu", v => AfterMu = NovusTypeConversions.N_ToDouble(v)},
                {"AfterSigma", v => AfterSigma =NovusTypeConversions.N_ToDouble(v)},
                {"PriorRSS", v => PriorRSS = NovusTypeConversions.N_ToDouble(v)},
                {"AfterRSS", v => AfterRSS = NovusTypeConversions.N_ToDouble(v)},
                {"ScaleParameter", v => ScaleParameter = NovusTypeConversions.N_ToDouble(v)},
            };

            // The looked-up key is the segment prefix, then PaidGlm, then the short key; for
            // example, AicPrior is read from the prefix followed by PaidGlmAicPrior. Keys absent
            // from KVPInfo leave their property unchanged, so a partial result set overwrites only
            // what it contains, and earlier values can stay alongside new ones.
            foreach (var key in introspector.Keys)
            {
                var longKeyName = global::Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "PaidGlm" + key;
                if (KVPInfo.ContainsKey(longKeyName))
                {
                    introspector[key](KVPInfo[longKeyName]);
                }
            }

            // The base load always runs afterwards and supplies the return value.
            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Gives every property a non-null empty value: NaN for scalars, 0 for the two counts, NaN
        /// pairs for line ends, and vectors and matrices built from NaN defaults.
        /// </summary>
        public void ResetValues()
        {
            // normality graph
            NormDataAfterLineEnd1 = new[] { double.NaN, double.NaN };
            // Both line ends default to two NaN values, the "absent" marker.
            NormDataAfterLineEnd2 = new[] { double.NaN, double.NaN };
            NormDataAfterLineX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 0);
            NormDataAfterLineY = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 0);
            // A zero count with NaN p-value and NaN R-squared describes an after fit with no data.
            NormDataAfterN = 0;
            NormDataAfterPValue = double.NaN;
            NormDataAfterRSqr = double.NaN;

            // Prior defaults mirror the after defaults above.
            NormDataPriorLineEnd1 = new[] { double.NaN, double.NaN };
            NormDataPriorLineEnd2 = new[] { double.NaN, double.NaN };
            NormDataPriorLineX = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 0);
            NormDataPriorLineY = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 0);
            NormDataPriorN = 0;
            NormDataPriorPValue = double.NaN;
            NormDataPriorRSqr = double.NaN;

            // box plots
            BoxAfterOutlierList = NovusTypeConversions.MatrixSetToDefaultFromArray(new[] { 0d, double.NaN, 0d, double.NaN }, 0, 4);
            BoxAfterPlotInfo = NovusTypeConversions.MatrixSetToDefaultFromArray(new[] { 0d, double.NaN }, 17, 2);
            BoxPriorOutlierList = NovusTypeConversions.MatrixSetToDefaultFromArray(new[] { 0d, double.NaN, 0d, double.NaN }, 0, 4);
            BoxPriorPlotInfo = NovusTypeConversions.MatrixSetToDefaultFromArray(new[] { 0d, double.NaN }, 17, 2);

            // Scalars without a fit are NaN rather than 0, so they are not confused with a real
            // zero.
            AicPrior = double.NaN;
            BicPrior = double.NaN;
            AicAfter = double.NaN;
            BicAfter = double.NaN;

            PriorMu = double.NaN;
            PriorSigma = double.NaN;
            AfterMu = double.NaN;
            AfterSigma = double.NaN;

            PriorRSS = double.NaN;
            AfterRSS = double.NaN;
            ScaleParameter = double.NaN;
        }

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Values are cleared before the base clearing runs.
            ResetValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // The same calls run for saving and loading; isLoading is only passed on to the base.
            serializer.Serialize(() => NormDataPriorLineEnd1);
            serializer.Serialize(() => NormDataPriorLineEnd2);
            serializer.Serialize(() => NormDataPriorLineX);
            serializer.Serialize(() => NormDataPriorLineY);
            serializer.Serialize(() => NormDataPriorN);
            serializer.Serialize(() => NormDataPriorPValue);
            serializer.Serialize(() => NormDataPriorRSqr);
            serializer.Serialize(() => NormDataAfterLineEnd1);
            serializer.Serialize(() => NormDataAfterLineEnd2);
            serializer.Serialize(() => NormDataAfterLineX);
            serializer.Serialize(() => NormDataAfterLineY);
            serializer.Serialize(() => NormDataAfterN);
            serializer.Serialize(() => NormDataAfterPValue);
            serializer.Serialize(() => NormDataAfterRSqr);
            serializer.Serialize(() => BoxPriorOutlierList);
            serializer.Serialize(() => BoxPriorPlotInfo);
            serializer.Serialize(() => BoxAfterOutlierList);
            serializer.Serialize(() => BoxAfterPlotInfo);

            // Base state is handled after this class's values.
            base.Serialize(serializer, isLoading);
        }

        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.Glm_Normality_Graph; }
        }
    }
}
