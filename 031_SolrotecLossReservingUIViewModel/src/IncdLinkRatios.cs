/*
 * Keeps a matrix of incurred link ratios in DataPart and moves it to and from the MATLAB key-value
 * exchange under the segment-prefixed key IncdLinkRatios. AddToMatlabInput writes the matrix as
 * text, and LoadFromMatlabResults and LoadFromProjectKVPs read it back; each then passes the
 * dictionary to the base class. SetToDefaultValues and Resize fill any new cells with NaN, and
 * this Serialize override stores only DataPart.
 */
using SyvaLio;
using System;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class IncdLinkRatios : Triangle
    {
        public IncdLinkRatios() : base() { }
        public IncdLinkRatios(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
        {
            // Runs once the base constructor has finished, so values are calculated as soon as the
            // table is created.
            ReCalculate(false);
        }

        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            // Resets the matrix to 9 by 9, with every cell NaN.
            this.DataPart = SyvaLio.NovusTypeConversions.MatrixSetToDefaultValues(double.NaN, 9, 9);
        }
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string tStr;

            // LoadFromMatlabResults builds the same prefixed key, so the two methods must keep
            // matching names.
            tStr = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "IncdLinkRatios";
            string value = DataPart.N_ToMatrixString();
            KVPInfo.AddOrUpdate(tStr, value);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string tMatchString;
            string tStr;

            tMatchString = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "IncdLinkRatios";
            // If the key is missing, the current matrix is kept and only the base class loads.
            if (
                ((KVPInfo.ContainsKey(tMatchString)))
                )
            {
                tStr = KVPInfo[tMatchString];
                DataPart = tStr.DoubleMatrixFromString();
            }
            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // Cells added by the resize are NaN, and rowOffset is passed through to shift existing
            // rows.
            DataPart = DataPart.N_ReDim(NumberExposures, NumberDevelopmentPeriods, Double.NaN, rowOffset);

            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Clears this table's own matrix first, then lets the base class clear its data.
            this.SetToDefaultValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project key-value pairs share the MATLAB result layout, so the same reader is used.
            return this.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => this.DataPart, "IncdLinkRatios");
        }
    }
}
