/*
 * Holds the two numeric rows of a tail factor extrapolation: a mean extrapolation row and a
 * cumulative row. It moves them between the table grid, the key/value dictionaries handled by
 * AddToMatlabInput and LoadFromMatlabResults, and the serializer. Every route uses the same names,
 * ExtrapExtMean for Row1Data and ExtrapCumMean for Row2Data; dictionary keys also get the segment
 * prefix from CreateLOBPrefix. The constructor taking a segment calls SetToDefaultValues, which
 * sets the labels and fills both rows with 30 NaN entries, while the parameterless constructor
 * leaves the rows null. Column headers are derived on each read from the project's development-age
 * increments.
 */
using Belnevan.Client.Common;
using System;
using System.Linq;
using System.Collections.Generic;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    // Extrapolation Table
    public class ExtrapolationTable : Table
    {
        #region Title

        /// <summary>
        /// Formatted afresh on each read from the model name and the source name.
        /// </summary>
        protected override string InternalTitle
        {
            get
            {
                return
                    string.Format("{0} Tail Factor Extrapolation – {1}",
                                  GetModelName(), GetSourceName(false));
            }
        }

        #endregion

        #region Column Headers
        /// <summary>
        /// Recomputed on every read, so that the headers cover only periods beyond the triangle.
        /// The processor is asked for as many entries as the triangle's periods plus the longer
        /// data row, and only values above the largest value of its triangle-only result are kept.
        /// For example, with NumDevPeriods 10 and rows of 30, the processor is called with 40, and
        /// every entry not above the maximum of its 10-period result is dropped.
        /// </summary>
        public string[] ColumnHeaders
        {
            get
            {
                Structure projectStructure = ObjectManager.ProjectStructure;
            
                // A null row counts as length 0, so headers can be read before either row exists.
                var maxcflength = Math.Max(Row1Data == null ? 0 : Row1Data.Length, Row2Data == null ? 0 : Row2Data.Length);
                var maxdev = (ObjectManager.ProjectStructure.LiveCalculations.DevAgeIncrProcessor(projectStructure.NumDevPeriods)).Max();
                
                var headers = (from p in ObjectManager.ProjectStructure
                                               .LiveCalculations
                                               .DevAgeIncrProcessor(maxcflength + projectStructure.NumDevPeriods)
                                               .Where(p => p> maxdev)

                                               select p.ToString() )
                                              .ToArray();

                return headers;
            }
        }
        #endregion

        #region Row Headers

        /// <summary>
        /// A two-row, one-column grid of labels filled by SetToDefaultValues; the "\n" inside a
        /// label is a line break within it.
        /// </summary>
        public string[,] RowHeaders
        {
            get;
            set;
        }

        #endregion

        #region TopLeft
        
        /// <summary>
        /// Single caption for the top-left cell, set by SetToDefaultValues.
        /// </summary>
        public string[] TopLeft
        {
            get;
            set;
        }
        #endregion

        #region Row Data
       
        /// <summary>
        /// Mean extrapolation values; exchanged as ExtrapExtMean and placed in the first column of
        /// GetObjectData.
        /// </summary>
        public double[] Row1Data
        {
            get;
            set;
        }

        /// <summary>
        /// Cumulative values; exchanged as ExtrapCumMean and placed in the second column of
        /// GetObjectData.
        /// </summary>
        public double[] Row2Data
        {
            get;
            set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every property at its default, so Row1Data and Row2Data stay null until set;
        /// GetObjectData needs Row1Data to be non-null.
        /// </summary>
        public ExtrapolationTable()
        {
        }
        /// <summary>
        /// Defaults are filled right after the base constructor, and calculations are switched on
        /// only in this constructor.
        /// </summary>
        public ExtrapolationTable(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            // set to default values
            this.SetToDefaultValues();
            this.CalculationsON = true;
        }
     
        #endregion

        /// <summary>
        /// Maps the table's method type to the export identifier. Paid, Mack and Incd each get
        /// their own extrapolation identifier, and any other type yields Not_Set. Row1Header and
        /// Row2Header are chosen from this value.
        /// </summary>
        protected override eDataObjectType _ExportID
        {
            get
            {
                switch (this.TableTypeEx)
                {
                    case TableExtension.eMethodTableTypesEx.Paid:
                        return eDataObjectType.ODP_Bootstrap_Paid_Loss_Extrapolation;

                    case TableExtension.eMethodTableTypesEx.Mack:
                        return eDataObjectType.Mack_Diagnostics_Extrapolation;

                    case TableExtension.eMethodTableTypesEx.Incd:
                        return eDataObjectType.ODP_Bootstrap_Incd_Loss_Extrapolation;

                    default:
                        return eDataObjectType.Not_Set;
                }
            }
        }

        /// <summary>
        /// Mack shares the paid label; when _ExportID is Not_Set no case matches and the result is
        /// null.
        /// </summary>
        public string Row1Header
        {
            get
            {
                string row1HeaderStr = null;
                switch (_ExportID)
                {
                    case eDataObjectType.ODP_Bootstrap_Paid_Loss_Extrapolation:
                    case eDataObjectType.Mack_Diagnostics_Extrapolation:
                        row1HeaderStr = "Paid Mean Extrapolation";
                        break;

                    case eDataObjectType.ODP_Bootstrap_Incd_Loss_Extrapolation:
                        row1HeaderStr = "Incurred Mean Extrapolation";
                        break;
                }

                return row1HeaderStr;
            }
        }

        /// <summary>
        /// Same mapping as Row1Header, applied to the cumulative row; it is also null for Not_Set.
        /// </summary>
        public string Row2Header
        {
            get
            {
                string row1HeaderStr = null;
                switch (_ExportID)
                {
                    case eDataObjectType.ODP_Bootstrap_Paid_Loss_Extrapolation:
                    case eDataObjectType.Mack_Diagnostics_Extrapolation:
                        row1HeaderStr = "Paid Cumulative";
                        break;

                    case eDataObjectType.ODP_Bootstrap_Incd_Loss_Extrapolation:
                        row1HeaderStr = "Incurred Cumulative";
                        break;
                }

                return row1HeaderStr;
            }
        }

        #region public methods

        /// <summary>
        /// SetToDefaultValues
        /// </summary>
        /// 
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();

            TopLeft =
                new string[] {
                    "Extrapolation \nPeriods"
                };

            RowHeaders = new string[,] {
                     {"Paid Mean \nExtrapolation"},
                     {"Paid Cumulative"}
                   };

            // The labels default to paid wording and switch to incurred only when
            // GetObjectExportID reports the incurred extrapolation, so every other type, Mack
            // included, keeps the paid labels.
            if (GetObjectExportID() == eDataObjectType.ODP_Bootstrap_Incd_Loss_Extrapolation)
            {
                RowHeaders[0, 0] = "Incd Mean \nExtrapolation";
                RowHeaders[1, 0] = "Incd Cumulative";
            }
            
            // Both rows are reset to 30 NaN entries, so a reset table has length 30 whatever the
            // project's number of periods.
            Row1Data = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, 30);
            Row2Data = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, 30);
        }

        /// <summary>
        /// Writes both rows as row-vector strings through AddOrUpdate under the segment-prefixed
        /// mapped names; the base class adds its own entries last.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // ExtrapExtMean
            string key = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "ExtrapExtMean");
            string sval = Row1Data.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, sval);

            // ExtrapCumMean
            key = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "ExtrapCumMean");
            sval = Row2Data.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, sval);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// A missing key leaves the matching row as it was, so a partial result updates only the
        /// rows it carries; the base class then reads its own entries.
        /// </summary>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // ExtrapExtMean
            string key = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "ExtrapExtMean");

            string val;
            if (KVPInfo.ContainsKey(key))
            {
                val = KVPInfo[key];
                Row1Data = val.N_FromRowVectorString<double>();
            }

            // ExtrapCumMean
            key = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "ExtrapCumMean");

            if (KVPInfo.ContainsKey(key))
            {
                val = KVPInfo[key];
                Row2Data = val.N_FromRowVectorString<double>();
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Resets rows and labels to defaults before the base class clears its own data.
        /// </summary>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            SetToDefaultValues();

            base.RemoveServiceProvidedData(includeAssumptions);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// The names match those used in the dictionary exchange, and the same lambdas are passed
        /// whether isLoading is true or false.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // extrapolation table
            serializer.Serialize<double>(() => Row1Data, "ExtrapExtMean");
            serializer.Serialize<double>(() => Row2Data, "ExtrapCumMean");
        }

        #endregion

        /// <summary>
        /// Row1Data's length sets the row count, so Row1Data must be non-null; the two rows become
        /// the two columns before being turned into an object matrix.
        /// </summary>
        public override object[,] GetObjectData()
        {
            return
                NovusShapeConversions
                    .N_MultipleColToMatrix(Row1Data.Length,
                                           Row1Data,
                                           Row2Data).MatrixFromTtoObjectMatrix();
        }

        /// <summary>
        /// Column 0 of the grid becomes Row1Data and column 1 becomes Row2Data; the result is true
        /// whatever the input.
        /// </summary>
        public override bool SetObjectData(object[,] Values)
        {
            Row1Data = NovusShapeConversions.N_FromMatrixToMultipleCol(0, Values);
            Row2Data = NovusShapeConversions.N_FromMatrixToMultipleCol(1, Values);

            return true;
        }
    }
}
