/*
 * Holds the paid link ratios as a matrix of doubles that starts as 9 by 9 NaN. It writes the
 * matrix into the MATLAB key/value map and reads it back out, under a segment-prefixed
 * "PaidLinkRatios" key. After its own key, it calls the base Triangle for its remaining handling.
 * Resize keeps the matrix in step with the exposure and development counts. Clearing
 * service-provided data turns every cell back to NaN.
 */
using SyvaLio;
using Belnevan.Client.Common;
namespace Solrotec.LossReserving.UI.ViewModel
{
    //This is the input Link Ratios
    public class PaidLinkRatios : Triangle
    { 
        public PaidLinkRatios()
        {
        }

        public PaidLinkRatios(Segment theMyLOB, System.Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            ReCalculate(false);
        }

        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();

            DataPart = NovusTypeConversions.MatrixSetToDefaultValues(System.Double.NaN, 9, 9);
        }

        public override bool AddToMatlabInput(System.Collections.Generic.Dictionary<string, string> KVPInfo, int SegmentIndex=ModelExtensions.NoneIndex)
        {
            string PrefixName = Utilities.CreateLOBPrefix(SegmentIndex);

            string tagName = PrefixName + "PaidLinkRatios";
            // The matrix is wrapped in a one-item array of matrices because that is the form the
            // string helper is called on.
            string Str = (new double[][,] { DataPart }).NN_ToMatrixString();

            KVPInfo.AddOrUpdate(tagName, Str);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);

        }

        public override bool LoadFromMatlabResults(System.Collections.Generic.Dictionary<string, string> KVPInfo, int SegmentIndex=ModelExtensions.NoneIndex)
        {
            string PrefixName = Utilities.CreateLOBPrefix(SegmentIndex);
            string tagName = PrefixName + "PaidLinkRatios";

            // If the results have no such key, the current matrix is kept as it is.
            if (KVPInfo.ContainsKey(tagName))
            {
                var str = KVPInfo[tagName];

                DataPart = str.DoubleMatrixFromString();
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }


        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // Cells added by growing the matrix are filled with NaN. The rowOffset is passed
            // through to N_ReDim.
            DataPart = DataPart.N_ReDim(NumberExposures, NumberDevelopmentPeriods, double.NaN,rowOffset);

            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            if (DataPart != null)
            {
                // Filling with NaN keeps the matrix size and clears only its values.
                DataPart.Fill(double.NaN);
            }

            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public override void Serialize(Solrotec.LossReserving.UI.ViewModel.Serializer serializer, bool isLoading)
        {
            // Only the matrix is written, under the name "PaidLinkRatios".
            serializer.Serialize(() => DataPart, "PaidLinkRatios");
        }
    
    }
}
