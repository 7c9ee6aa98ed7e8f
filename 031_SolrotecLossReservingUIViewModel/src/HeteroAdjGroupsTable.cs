/*
 * Keeps one segment's heteroscedasticity adjustment groups per development period: period numbers,
 * development ages, a four-row relativity matrix, user-entered group numbers, suggested groups and
 * adjustment factors. Values leave as key/value strings through AddToMatlabInput and return
 * through LoadFromMatlabResults, which also serves project KVP loading; every key is prefixed per
 * segment. Resize, ReCalculate and RemoveServiceProvidedData rebuild the arrays against the
 * development-period count of the project structure. Group numbers and suggested groups are also
 * read and written as object matrices for an API caller. ValidateData checks the group vector when
 * a requested paid or incurred ODP model needs it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Solrotec.LossReserving.UI.Infrastructure;
using SyvaLio;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class HeteroAdjGroupsTable : Table
    {
        /// <summary>
        /// Heteroscedasticity data title
        /// </summary>
        protected override string InternalTitle
        {
            get
            {
                // Builds the title from the model name and the source name, e.g. "<model>
                // Heteroscedasticity Groups – <source>".
                return string.Format("{0} Heteroscedasticity Groups – {1}", GetModelName(), GetSourceName());
            }
        }

        /// <summary>
        /// Caption for the header corner cell, set to "Period" in SetToDefaultValues.
        /// </summary>
        public string[] TopLeft { get; set; }
        /// <summary>
        /// Eight labels, one per displayed row: age, four prior/post relativity rows, group number,
        /// suggested groups and adjustment factor. Their count matches RowData2, the four DataPart
        /// rows, RowData7, RowData8 and RowData9, in that order.
        /// </summary>
        public string[,] RowHeaders { get; set; }
        /// <summary>
        /// Period numbers 1..N, rebuilt from the period count rather than stored as input.
        /// </summary>
        public int[] RowData1 { get; set; }
        /// <summary>
        /// Development ages taken from DevAgeProcessor on the live calculations.
        /// </summary>
        public int[] RowData2 { get; set; }
        /// <summary>
        /// Four rows by one column per development period, zero-filled when first created.
        /// </summary>
        public double[,] DataPart { get; set; }
        /// <summary>
        /// The user's group number per development period, and the vector ValidateData checks. It
        /// is the only array here that raises a property-change notification when replaced, so
        /// views bound to the other arrays are not told when those are reassigned.
        /// </summary>
        public double[] RowData7
        {
            get
            {
                return _RowData7;
            }
            set
            {
                _RowData7 = value;
                OnPropertyChanged(() => RowData7);
            }
        }
        public double[] RowData8 { get; set; }
        public double[] RowData9 { get; set; }


        /// <summary>
        /// Model types that trigger validation of a Paid table. The list includes the incurred
        /// models, so a paid table is also checked when only incurred models are requested.
        /// </summary>
        private readonly List<DataValidation.ModelExecutionTypes> allModelsToValidate = new List<DataValidation.ModelExecutionTypes> {
            DataValidation.ModelExecutionTypes.Paid_ODP_Chain_Ladder,
            DataValidation.ModelExecutionTypes.Paid_ODP_BF,
            DataValidation.ModelExecutionTypes.Paid_ODP_CAPE_COD,
            DataValidation.ModelExecutionTypes.Incurred_ODP_ChainLadder,
            DataValidation.ModelExecutionTypes.Incurred_ODP_BF,
            DataValidation.ModelExecutionTypes.Incurred_ODP_Cape_Cod
        };

        /// <summary>
        /// Model types that trigger validation of an Incd table, and only when the incurred
        /// triangle holds user input.
        /// </summary>
        private readonly List<DataValidation.ModelExecutionTypes> incdModelsToValidate = new List<DataValidation.ModelExecutionTypes> {
            DataValidation.ModelExecutionTypes.Incurred_ODP_ChainLadder,
            DataValidation.ModelExecutionTypes.Incurred_ODP_BF,
            DataValidation.ModelExecutionTypes.Incurred_ODP_Cape_Cod
        };

        private double[] _RowData7;
        /// <summary>
        /// Sub-object names accepted by the Get/SetSubObjectValue API. They are lowercase, which
        /// SetSubObjectValue relies on after lowercasing its argument; index 0 maps to RowData7 and
        /// index 1 to RowData8.
        /// </summary>
        private readonly string[] SubObjectIDs = { "group number", "suggested grps" };



        public HeteroAdjGroupsTable()
        {
            // Note: Please do not remove. Serialization for this object REQUIRES the default constructor
        }

        public HeteroAdjGroupsTable(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            // Fills the headers and sizes every array to the current project's development-period
            // count.
            SetToDefaultValues();
        }


        protected override eDataObjectType _ExportID
        {
            get
            {
                // An Incd table exports as incurred heteroscedasticity. Every other table type,
                // not only Paid, falls through to the paid ID.
                if (this.GetTableTypeExEnum() == TableExtension.eMethodTableTypesEx.Incd)
                {
                    return eDataObjectType.Incd_Loss_Heteroscedasticity;
                }
                else
                {
                    return eDataObjectType.Paid_Loss_Heteroscedasticity;
                }
            }
        } // ExportID


        public override void SetToDefaultValues()
        {
            // The base defaults run first, then the labels and arrays are replaced.
            base.SetToDefaultValues();

            TopLeft = new[] { "Period" };
            RowHeaders = new[,] { { "Age" }, { "StDev Rel Prior" }, { "Range Rel Prior" }, { "StDev Rel Post" }, { "Range Rel Post" }, { "Group Number" }, { "Suggested Grps" }, { "Adj. Factor" } };
            // Calculated rows are set before user input. Both steps do nothing without a project
            // structure, leaving the arrays as they were.
            InitializeCalculated();
            InitializeUserInput();
        } // SetToDefaultValues()


        private void InitializeCalculated()
        {
            if (ObjectManager.ProjectStructure != null)
            {
                RowData1 = new int[ObjectManager.ProjectStructure.NumDevPeriods];
                for (int i = 0; i < ObjectManager.ProjectStructure.NumDevPeriods; i++)
                {
                    RowData1[i] = i + 1;
                }

                // Zero matrix of 4 rows by NumDevPeriods columns for the relativity rows.
                DataPart = NovusShapeConversions.N_NewMatrix(4, ObjectManager.ProjectStructure.NumDevPeriods, 0.0);
                RowData2 = ObjectManager.ProjectStructure.LiveCalculations.DevAgeProcessor();
                // Suggested groups and adjustment factors start as zero vectors of NumDevPeriods.
                RowData8 = 0.0.VectorSetToDefaultValues(ObjectManager.ProjectStructure.NumDevPeriods);
                RowData9 = 0.0.VectorSetToDefaultValues(ObjectManager.ProjectStructure.NumDevPeriods);
            }
        } // InitializeCalculated()


        private void InitializeUserInput()
        {
            if (ObjectManager.ProjectStructure != null)
            {
                // Writes the backing field directly, so resetting the group numbers raises no
                // property-change notification.
                _RowData7 = 0.0.VectorSetToDefaultValues(ObjectManager.ProjectStructure.NumDevPeriods);
            }
        } // InitializeUserInput()


        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string Key = null;
            string Value = null;

            // Each entry is written with AddOrUpdate, so a segment that already has keys in the
            // dictionary has them overwritten, not duplicated. The key is the segment prefix
            // followed by a fixed name or by a name mapped through GetMapName.
            Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PERIOD_CALC";
            Value = RowData1.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(Key, Value);

            Key = Utilities.CreateLOBPrefix(SegmentIndex) + "DEV_AGE";
            Value = RowData2.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(Key, Value);

            // The four relativity rows are sent as one matrix string.
            Key = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "HeteroRelativities");
            Value = DataPart.N_ToMatrixString();
            KVPInfo.AddOrUpdate(Key, Value);

            Key = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "_HeteroGrps");
            Value = RowData7.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(Key, Value);

            Key = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "HeteroSuggGroups");
            Value = RowData8.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(Key, Value);

            Key = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "HeteroAdjFactors");
            Value = RowData9.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(Key, Value);

            // The base class adds its own entries after this table's, and its return value is the
            // result.
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        } // AddToMatlabInput()


        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string Key = null;
            string Value = null;

            // Keys are read in the same order and with the same names as AddToMatlabInput writes
            // them. Any key absent from the dictionary leaves that array unchanged, so a partial
            // result set updates only the rows it contains.
            Key = Utilities.CreateLOBPrefix(SegmentIndex) + "PERIOD_CALC";
            if (KVPInfo.ContainsKey(Key))
            {
                Value = KVPInfo[Key];
                RowData1 = Value.N_FromRowVectorString<int>();
            }

            Key = Utilities.CreateLOBPrefix(SegmentIndex) + "DEV_AGE";
            if (KVPInfo.ContainsKey(Key))
            {
                Value = KVPInfo[Key];
                RowData2 = Value.N_FromRowVectorString<int>();
            }

            Key = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "HeteroRelativities");
            if (KVPInfo.ContainsKey(Key))
            {
                Value = KVPInfo[Key];
                DataPart = Value.DoubleMatrixFromString();
            }

            Key = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "_HeteroGrps");
            if (KVPInfo.ContainsKey(Key))
            {
                Value = KVPInfo[Key];
                // Assigned through the property, so loading new group numbers notifies bound
                // views.
                RowData7 = Value.N_FromRowVectorString<double>();
            }

            Key = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "HeteroSuggGroups");
            if (KVPInfo.ContainsKey(Key))
            {
                Value = KVPInfo[Key];
                RowData8 = Value.N_FromRowVectorString<double>();
            }

            Key = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "HeteroAdjFactors");
            if (KVPInfo.ContainsKey(Key))
            {
                Value = KVPInfo[Key];
                RowData9 = Value.N_FromRowVectorString<double>();
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        } // LoadFromMatlabResults()


        /// <summary>
        /// Periods are renumbered 1..NumberDevelopmentPeriods from the argument. The ages come from
        /// the project structure and are skipped when it is null.
        /// </summary>
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            RowData1 = new int[NumberDevelopmentPeriods];
            for (int i = 0; i < NumberDevelopmentPeriods; i++)
            {
                RowData1[i] = i + 1;
            }
            if (ObjectManager.ProjectStructure != null)
            {
                RowData2 = ObjectManager.ProjectStructure.LiveCalculations.DevAgeProcessor();
            }

            // Existing values are carried into arrays of the new length. DataPart and the group
            // numbers pass 0 as the ReDim argument, while suggested groups and factors pass
            // Double.NaN.
            DataPart = DataPart.N_ReDim(4, NumberDevelopmentPeriods, 0, 0);
            RowData7 = RowData7.N_ReDim(NumberDevelopmentPeriods, 0, 0);
            RowData8 = RowData8.N_ReDim(NumberDevelopmentPeriods, Double.NaN, 0);
            RowData9 = RowData9.N_ReDim(NumberDevelopmentPeriods, Double.NaN, 0);

            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        } // Resize()


        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            // Only periods and ages are refreshed here. The relativity, group, suggested-group and
            // factor rows are left to the base recalculation and to service results.
            if (ObjectManager.ProjectStructure != null)
            {
                RowData1 = new int[ObjectManager.ProjectStructure.NumDevPeriods];
                for (int i = 0; i < ObjectManager.ProjectStructure.NumDevPeriods; i++)
                {
                    RowData1[i] = i + 1;
                }
                RowData2 = ObjectManager.ProjectStructure.LiveCalculations.DevAgeProcessor();
            }
            return base.ReCalculate(OverrideDirtyFlag);
        }


        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Service-calculated rows are always reset. The user's group numbers are reset only
            // when includeAssumptions is true.
            InitializeCalculated();

            if (includeAssumptions)
            {
                InitializeUserInput();
            }

            base.RemoveServiceProvidedData(includeAssumptions);
        } // RemoveServiceProvidedData()


        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project KVPs use the same keys and parsing as service results.
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        } // LoadFromProjectKVPs()


        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Persists the six arrays under fixed names without segment prefix or name mapping.
            // The same lambda-based calls are made whether loading or saving.
            serializer.Serialize(() => RowData1, "PERIOD_CALC");
            serializer.Serialize(() => RowData2, "DEV_AGE");
            serializer.Serialize(() => DataPart, "HeteroRelativities");
            serializer.Serialize(() => RowData7, "HeteroGrps");
            serializer.Serialize(() => RowData8, "HeteroSuggGroups");
            serializer.Serialize(() => RowData9, "HeteroAdjFactors");
        } // Serialize()


        public override object[,] GetObjectData()
        {
            // Returns a matrix of RowData7.Length rows with the group numbers and suggested groups
            // side by side; periods, ages, relativities and factors are not included.
            return RowData7.Length.N_MultipleColToMatrixHorizontal(RowData7, RowData8)
                                .MatrixFromTtoObjectMatrix();
        } // GetObjectData()


        public override bool SetObjectData(object[,] Values)
        {
            // Reads columns 0 and 1 back in the same layout that GetObjectData produces.
            RowData7 = NovusShapeConversions.N_FromMatrixToMultipleColHorizontal(0, Values);
            RowData8 = NovusShapeConversions.N_FromMatrixToMultipleColHorizontal(1, Values);

            return true;
        } // SetObjectData()


        public override string[] GetSubObjectIDs()
        {
            return SubObjectIDs;
        } // GetSubObjectIDs()


        public override object[,] GetSubObjectValue(string SubobjectID)
        {
            // Names are matched case-insensitively; "Group Number", for example, selects the group
            // numbers.
            if (SubObjectIDs.Any(s => s.Equals(SubobjectID, StringComparison.OrdinalIgnoreCase)))
            {
                if (String.Compare(SubObjectIDs[0], SubobjectID, true) == 0)
                {
                    // Returns the vector as a single-column matrix.
                    return RowData7.N_ToMatrixWithTranspose()
                                   .MatrixFromTtoObjectMatrix();
                }
                if (String.Compare(SubObjectIDs[1], SubobjectID, true) == 0)
                {
                    return RowData8.N_ToMatrixWithTranspose()
                                   .MatrixFromTtoObjectMatrix();
                }
            }
            else
            {
                // An unknown name produces an error report listing the accepted names, followed by
                // a null return.
                string ErrorString = Title + " - GetSubObjectValue - API call was given the value '" + SubobjectID + "' but should be an item from the list:";
                foreach (string objectID in SubObjectIDs)
                {
                    ErrorString += " " + objectID;
                }
                ErrorHandler.Report(ErrorString);
            }
            return null;
        } // GetSubObjectValue()


        public override bool SetSubObjectValue(string SubobjectID, object[,] Values)
        {
            // Lowercasing lets the case-sensitive Contains match the lowercase names, so
            // "Suggested Grps" is accepted.
            SubobjectID = SubobjectID.ToLower();

            if (SubObjectIDs.Contains(SubobjectID))
            {
                // The incoming object matrix is flattened to one row of doubles, whatever its
                // original orientation.
                double[] SubValues = Values.N_ToZeroBasedMatrix()
                                           .N_ToRowVector()
                                           .FromObjectVector();

                if (String.Compare(SubObjectIDs[0], SubobjectID, true) == 0)
                {
                    RowData7 = SubValues;
                }
                else if (String.Compare(SubObjectIDs[1], SubobjectID, true) == 0)
                {
                    RowData8 = SubValues;
                }
            }
            else
            {
                string ErrorString = Title + " - SetSubObjectValue - API call was given the value '" + SubobjectID + "' but should be an item from the list:";
                foreach (string objectID in SubObjectIDs)
                {
                    ErrorString += " " + objectID;
                }
                ErrorHandler.Report(ErrorString);
                // Unknown names are reported and leave both vectors unchanged.
                return false;
            }

            return true;
        } // SetSubObjectValue()


        public override bool ValidateData(DataValidation.ModelClass ForClass = DataValidation.ModelClass.All,
            params DataValidation.ModelExecutionTypes[] ForServiceType)
        {
            // A call whose table type does not match the requested type passes without adding any
            // message. A failure records the first error found under "ODP Paid" or "ODP Incd",
            // with the segment name and this table.
            bool validateHetero(TableExtension.eMethodTableTypesEx tblType)
            {
                if (TableTypeEx != tblType)
                {
                    return true;
                }
                string userError = checkForUserError();

                if (string.IsNullOrEmpty(userError))
                {
                    return true;
                }
                VMBase.Validation.AddItem(
                    TableTypeEx == TableExtension.eMethodTableTypesEx.Paid
                        ? "ODP Paid"
                        : "ODP Incd",
                    SegmentOwner.Name,
                    "Heteroscedasticity Adjustment Groups",
                    userError,
                    this, -1);
                return false;
            }

            string checkForUserError()
            {
                string containBlanks = "Vector cannot contain blanks";
                // Zero is accepted, as the message says, despite the word "positive".
                string contiguous = "Vector must be a contiguous set of positive integers starting with zero";

                // Blanks are checked first, so NaN never reaches the integer and contiguity tests,
                // and only one message is produced per table.
                if (heteroContainBlanks())
                {
                    return containBlanks;
                }

                if (heteroHasNonPositiveIntegers() || !heteroIsContiguous())
                {
                    return contiguous;
                }
                return string.Empty;
            }

            bool shouldValidatePaid()
            {
                return ForServiceType.Any(allModelsToValidate.Contains);
            }

            bool shouldValidateIncd()
            {
                return ForServiceType.Any(incdModelsToValidate.Contains) && incurredHasData();
            }

            bool incurredHasData()
            {
                // Incurred validation applies only when the segment's cumulative incurred triangle
                // exists and its data contains user input. A missing triangle or a null DataPart
                // counts as no data.
                if (ObjectManager.FindObjectFromExportID(SegmentOwnerID, eDataObjectType.Incd_Loss_Cumulative.ToString(), string.Empty) is CumIncdLossTriangle incurredTriangle)
                    return incurredTriangle.DataPart?.ContainsUserInput() == true;

                return false;
            }

            bool heteroContainBlanks()
            {
                // A blank cell holds NaN.
                return RowData7.Any(double.IsNaN);
            }

            bool heteroHasNonPositiveIntegers()
            {
                // The check flags negatives and fractions: -2 gives |−2| = 2 ≠ −2, and 1.5
                // truncates to 1 ≠ 1.5. Whole numbers from 0 upward pass.
                return RowData7.Any(v => v != (int)Math.Abs(v));
            }

            bool heteroIsContiguous()
            {
                // The values are sorted and walked from a seed of -1, and each step may rise by at
                // most 1. For example, {0,0,1,2} gives steps 1, 0, 1, 1 and passes. {0,2} fails on
                // the step of 2, and {1,2} fails because 1 − (−1) = 2, so groups must start at 0.
                // After a failure the state stays false, and an empty vector passes.
                var (result, _) = RowData7.OrderBy(v => v).Aggregate((Result: true, Previous: -1.0),
                    (s, v) => s.Result ? (v - s.Previous <= 1, v) : s);
                return result;
            }

            // The results of validateHetero are ignored. Failures show up only as validation
            // messages, and the return value comes from the base ValidateData.
            if (shouldValidatePaid())
            {
                validateHetero(TableExtension.eMethodTableTypesEx.Paid);
            }

            if (shouldValidateIncd())
            {
                validateHetero(TableExtension.eMethodTableTypesEx.Incd);
            }

            return base.ValidateData(ForClass, ForServiceType);
        } //ValidateData()
    } // HeteroAdjGroupsTable class
} // end namespace
