/*
 * Holds the histogram and kernel-density vectors of the Hayne MLE total unpaid (or unreported
 * claim count) distribution and hands them to graphing. The segment constructor and
 * RemoveServiceProvidedData reset all three vectors to 100 zeros, and Serialize persists them.
 * GetGraphDataObject first replaces extreme values in the stored arrays, then wraps the table in
 * an InternalGraphObject whose Distribution joins x-values, frequencies and density. Titles switch
 * between count and amount wording by TableTypeEx.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    using Solrotec.LossReserving.UI.Common;
    using System;
    using System.Linq;
    using Belnevan.Client.Common;

    public class HayneUnpaidGraph : Table, ISupportGraph, IUnpaidGraphDataSet
    {
        /// <summary>
        /// GraphTitle fills {2}, so this title follows the same Frequency-versus-other switch as
        /// the axis title.
        /// </summary>
        protected override string InternalTitle => this.AppendDiscountText(string.Format("Hayne MLE {2} – {0}, {1}", this.GetSubModelName(false), this.GetAnalysis(false), this.GraphTitle), true);

        public HayneUnpaidGraph()
        {
        }

        public HayneUnpaidGraph(Segment segment, Action<Table> action) :
            base(segment, action)
        {
            // Starts the three vectors at 100 zeros; the parameterless constructor does not, so
            // there the arrays stay null until assigned, and GetGraphDataObject needs them
            // non-null.
            RemoveServiceProvidedData();
        }

        /// <summary>
        /// HistFreq, HistX and KernDensity are read side by side: a reset gives each a length of
        /// 100, and InternalGraphObject joins them by position.
        /// </summary>
        public double[] HistFreq
        {
            get;
            set;
        }

        public double[] HistX
        {
            get;
            set;
        }

        public double[] KernDensity
        {
            get;
            set;
        }

        protected override eDataObjectType _ExportID
        {
            get
            {
                // Eight method/kind pairs give unpaid-graph export IDs; anything else is Not_Set.
                var retVal = eDataObjectType.Not_Set;
                if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_BQ_Severity_UnpaidGraph;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_BQ_Frequency_UnpaidGraph;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_CC_Severity_UnpaidGraph;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_CC_Frequency_UnpaidGraph;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_CL_Severity_UnpaidGraph;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_CL_Frequency_UnpaidGraph;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_HC_Severity_UnpaidGraph;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_HC_Frequency_UnpaidGraph;
                }

                return retVal;
            }
        }

        public override void RemoveServiceProvidedData(bool includeAssumptions = true)
        {
            // All three vectors are replaced before the base removal runs; includeAssumptions is
            // only passed through.
            Func<double[]> zeroArray = () => ArrayDefault.Generate(100, 0.0);
            HistFreq = zeroArray();
            HistX = zeroArray();
            KernDensity = zeroArray();

            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public string GraphTitle
        {
            get
            {
                string retValue;
                // Any kind other than Frequency, Severity included, gets the amount wording;
                // XAxisScaleTitle below uses the same switch so axis and title agree.
                if (TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retValue = "Total Unreported Claim Count Distribution";
                }
                else
                {
                    retValue = "Total Unpaid Distribution";
                }

                return retValue;
            }
        }

        public string XAxisScaleTitle
        {
            get
            {
                string retValue;
                if (TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retValue = "Total Unreported Claim Count";
                }
                else
                {
                    retValue = "Total Unpaid";
                }

                return retValue;
            }
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Only the three vectors are handled, and the same calls serve both saving and loading
            // because isLoading is not consulted.
            serializer.Serialize(() => this.HistFreq);
            serializer.Serialize(() => this.HistX);
            serializer.Serialize(() => this.KernDensity);
        }

        public GraphDataObject GetGraphDataObject()
        {
            // The cleaned arrays replace the stored ones, so the change outlasts this call; a
            // second call changes nothing further because zeros stay zero.
            this.HistFreq = ProjectSanity(this.HistFreq);
            this.HistX = ProjectSanity(this.HistX);
            this.KernDensity = ProjectSanity(this.KernDensity);

            return new InternalGraphObject(this);
        }

        /// <summary>
        /// Values with magnitude below 1E-16 or above 1E+16 become 0.0, e.g. [1E-20, 5.0, -3E+17]
        /// gives [0, 5.0, 0]; NaN fails both comparisons and is kept, and a null array throws from
        /// ToList.
        /// </summary>
        private static double[] ProjectSanity(double[] values) => values.ToList().Select(v => Math.Abs(v) < 1E-16 || Math.Abs(v) > 1E+16 ? 0.0 : v).ToArray();

        private class InternalGraphObject : GraphDataObject
        {
            public InternalGraphObject(HayneUnpaidGraph data)
            {
                var input = PropertyObject.GetInstance(data);
                var exhibitData = new PropertyObject<HayneUnpaidGraph>(a => input.Get<HayneUnpaidGraph>(a));

                // Each vector is read through a PropertyObject whose delegate first adds the
                // context c it receives to the input object and then calls the getter; the
                // resulting PropertyObjectArray is transposed.
                Func<Func<double[]>, PropertyObjectArray> lookupVector = f => PropertyObjectArray.GetInstance(new PropertyObject(c =>
                {
                    input.AddContext(c);
                    return f();
                })).Transpose();

                this.HistFreq = lookupVector(() => exhibitData.Value.HistFreq);
                this.HistX = lookupVector(() => exhibitData.Value.HistX);
                this.KernDensity = lookupVector(() => exhibitData.Value.KernDensity);

                // The join order is HistX, HistFreq, KernDensity, so x-values come first in
                // Distribution.
                this.Distribution = PropertyObjectArray.Join(this.HistX, this.HistFreq, this.KernDensity);
            }
        }
    }
}
