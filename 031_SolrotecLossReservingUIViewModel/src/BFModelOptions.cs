/*
 * Holds the Bornhuetter-Ferguson model options for one segment: the exposure base, whether a ratio
 * distribution is used, which distribution, and the BF model type. One set of paid-named fields
 * drives both the paid and the incurred settings. The property setters raise change notifications
 * and push changes to the BF input tables: a new exposure base invalidates them, and
 * ratio-distribution changes make them recalculate. AddToMatlabInput writes the fields out under
 * segment-prefixed keys, while LoadFromProjectKVPs and Serialize read them back. ValidateData
 * checks that the premium or exposure column chosen as the base has values wherever the cumulative
 * paid or incurred triangles have data.
 */
using SyvaLio;
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using static Solrotec.LossReserving.UI.ViewModel.DataValidation;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class BFModelOptions : Table
    {
        #region Formatting and Message Constants

        const string _FMT_MSG = " When {0} are selected for the {1} Base, entries are needed in the {3} table, where there are entries in corresponding rows in the {4} triangle";

        #endregion
        #region Sub Collection

        /// <summary>
        /// Backing fields for the options; they are shared by the paid and incurred BF methods
        /// because no separate incurred fields exist.
        /// </summary>
        private string _PaidBF_ExposureBase;
        private bool _PaidBF_EnableRatioDist;
        private string _PaidBF_RatioDist;
        private string _PaidBF_BfModel;
        /// <summary>
        /// Cached BF input tables, looked up lazily by UpdateBFPaidAndIncurredModelParms. While a
        /// lookup returns null, the field stays null and the lookup is retried on the next call.
        /// </summary>
        private BFInputTable PaidBFInputInstance;
        private BFInputTable IncdBFInputInstance;

        public string PaidBF_ExposureBase
        {
            get
            {
                return _PaidBF_ExposureBase;
            }
            set
            {
                _PaidBF_ExposureBase = value;
                // Subscribers are notified before the dependent BF input objects are invalidated.
                OnPropertyChanged(() => PaidBF_ExposureBase);
                // Marks the paid and incurred BF input objects stale so they are rebuilt against the new base. This
                // assumes the lookup finds the paid object; a null result would throw here.
                var objectSummary = ObjectManager.FindObjectFromExportID(SegmentOwnerID, eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Paid);
                objectSummary.Invalidate();
                // The incurred object may be absent, so the null-conditional call skips it instead
                // of throwing.
                ObjectManager.FindObjectFromExportID(SegmentOwnerID, eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Incd)?.Invalidate();

            }
        }

        /// <summary>
        /// UI enablement flags that start true. In this class their setters only store the value
        /// and raise a notification.
        /// </summary>
        private bool _PaidBF_ExposureBase_Enabled = true;
        private Boolean _PaidBF_RatioDist_Enabled = true;
        private Boolean _PaidBF_BfModel_Enabled = true;
        private Boolean _PaidBF_EnableRatioDist_Enabled = true;

        public bool PaidBF_ExposureBase_Enabled
        {
            get
            {
                return _PaidBF_ExposureBase_Enabled;
            }
            set
            {
                _PaidBF_ExposureBase_Enabled = value;
                OnPropertyChanged(() => PaidBF_ExposureBase_Enabled);
            }
        }

        public bool PaidBF_EnableRatioDist
        {
            get
            {
                return _PaidBF_EnableRatioDist;
            }
            set
            {
                _PaidBF_EnableRatioDist = value;
                // Recalculation of the BF input tables runs before the change notification, so
                // listeners see results already refreshed for the new flag.
                UpdateBFPaidAndIncurredModelParms();
                OnPropertyChanged(() => PaidBF_EnableRatioDist);
            }
        }

        public bool PaidBF_EnableRatioDist_Enabled
        {
            get
            {
                return _PaidBF_EnableRatioDist_Enabled;
            }
            set
            {
                _PaidBF_EnableRatioDist_Enabled = value;
                OnPropertyChanged(() => PaidBF_EnableRatioDist_Enabled);
            }
        }

        public string PaidBF_RatioDist
        {
            get
            {
                return _PaidBF_RatioDist;
            }
            set
            {
                _PaidBF_RatioDist = value;
                // As with the enable flag, the BF input tables are recalculated before the
                // notification is raised.
                UpdateBFPaidAndIncurredModelParms();
                OnPropertyChanged(() => PaidBF_RatioDist);
            }
        }

        public bool PaidBF_RatioDist_Enabled
        {
            get
            {
                return _PaidBF_RatioDist_Enabled;
            }
            set
            {
                _PaidBF_RatioDist_Enabled = value;
                OnPropertyChanged(() => PaidBF_RatioDist_Enabled);
            }
        }

        public string PaidBF_BfModel
        {
            get
            {
                return _PaidBF_BfModel;
            }
            // Unlike the ratio-distribution setters, changing the BF model neither invalidates nor
            // recalculates the BF input tables.
            set
            {
                _PaidBF_BfModel = value;
                OnPropertyChanged(() => PaidBF_BfModel);
            }
        }

        public bool PaidBF_BfModel_Enabled
        {
            get
            {
                return _PaidBF_BfModel_Enabled;
            }
            set
            {
                _PaidBF_BfModel_Enabled = value;
                OnPropertyChanged(() => PaidBF_BfModel_Enabled);
            }
        }

        #endregion

        #region Construction
        /// <summary>
        /// Leaves every option null and does not call SetToDefaultValues, so callers of this
        /// constructor must load or deserialize values.
        /// </summary>
        public BFModelOptions() : base()
        {
        }

        public BFModelOptions(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
        {
            // Defaults are set before CalculationsON is turned on.
            SetToDefaultValues();
            CalculationsON = true;
        }

        /// <summary>
        /// Return either the value of PaidBF_RatioDist or "None" depending on the value of the Use boolean
        /// </summary>
        /// <returns></returns>
        public string GetRatioDist()
        {
            // For example, with the flag false and PaidBF_RatioDist "Lognormal", the result is
            // "None".
            if (PaidBF_EnableRatioDist)
            {
                return PaidBF_RatioDist;
            }
            else
            {
                return "None";
            }
        }

        #endregion
        #region Protected Interface

        /// <summary>
        /// Recalculates the paid and incurred BF input tables with the dirty flag overridden.
        /// Nothing happens while ObjectManager.ProjectStructure is null.
        /// </summary>
        void UpdateBFPaidAndIncurredModelParms()
        {

            if (ObjectManager.ProjectStructure != null)
            {
                if (IncdBFInputInstance == null)
                {
                    // The lookup uses the string form of the export id, and the "as" cast yields
                    // null for a missing or differently typed object rather than throwing.
                    IncdBFInputInstance = ObjectManager.FindObjectFromExportID(SegmentOwnerID, eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Incd.ToString()) as BFInputTable;
                }
                if (PaidBFInputInstance == null)
                {
                    PaidBFInputInstance = ObjectManager.FindObjectFromExportID(SegmentOwnerID, eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Paid.ToString()) as BFInputTable;
                }
                if (IncdBFInputInstance != null)
                {
                    // Passing true makes the tables recalculate even when they are not marked
                    // dirty.
                    IncdBFInputInstance.ReCalculate(true);
                }
                if (PaidBFInputInstance != null)
                {
                    PaidBFInputInstance.ReCalculate(true);
                }
            }
        }
        #endregion
        #region Protected Members

        #endregion

        #region Public Overrides

        public override eDataObjectType GetObjectExportID()
        {
            return eDataObjectType.BF_ModelOptions;
        }

        public override bool RenderToExcel()
        {
            return true;
        }

        /// <summary>
        /// Defaults are written to the backing fields directly, so no notifications, invalidation
        /// or recalculation occur.
        /// </summary>
        public override void SetToDefaultValues()
        {
            // Call base implemention first
            base.SetToDefaultValues();
            _PaidBF_ExposureBase = "Premiums";
            _PaidBF_EnableRatioDist = true;
            _PaidBF_RatioDist = "Lognormal";
            _PaidBF_BfModel = "Deterministic";

        }


        /// <summary>
        /// Every key starts with the prefix built from SegmentIndex. AddOrUpdate means values
        /// written earlier under the same key are replaced.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            String KeyName = null;
            String Value = null;


            KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidBF_ExposureBase";
            Value = _PaidBF_ExposureBase;

            KVPInfo.AddOrUpdate(KeyName, Value);
            KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdBF_ExposureBase";
            // The incurred BF keys reuse the paid-named fields, so the two methods always receive
            // identical settings.
            Value = _PaidBF_ExposureBase;

            KVPInfo.AddOrUpdate(KeyName, Value);
            // NB: we need both Mack and BF Model Options to have the same exposure base specification.
            // Thus we are overwriting the Mack's exposure basis.
            KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "MackExposureBase";
            // Value still holds the exposure base assigned above, so the Mack key receives the
            // same string.
            KVPInfo.AddOrUpdate(KeyName, Value);


            KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidBF_EnableRatioDist";
            // The boolean is exported as "Yes" or "No". LoadFromProjectKVPs turns "yes" in any
            // letter case back into true.
            Value = _PaidBF_EnableRatioDist ? "Yes" : "No";

            KVPInfo.AddOrUpdate(KeyName, Value);
            KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdBF_EnableRatioDist";
            Value = _PaidBF_EnableRatioDist ? "Yes" : "No";

            KVPInfo.AddOrUpdate(KeyName, Value);
            KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidBF_RatioDist";
            Value = _PaidBF_RatioDist;

            KVPInfo.AddOrUpdate(KeyName, Value);


            KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdBF_RatioDist";
            Value = _PaidBF_RatioDist;

            KVPInfo.AddOrUpdate(KeyName, Value);
            KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdBF_EnableRatioDist";
            Value = _PaidBF_EnableRatioDist ? "Yes" : "No";

            KVPInfo.AddOrUpdate(KeyName, Value);

            KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidBF_BfModel";
            Value = _PaidBF_BfModel;

            KVPInfo.AddOrUpdate(KeyName, Value);


            KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdBF_BfModel";
            Value = _PaidBF_BfModel;

            KVPInfo.AddOrUpdate(KeyName, Value);

            // Call base implemention last
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// The sizing arguments are ignored and the call reports success without touching any data.
        /// </summary>
        public override bool Resize(Int32 NumberExposures, Int32 NumberDevelopmentPeriods, Int32 NumberSegments, int rowOffset)
        {
            // We don't want to clear the array here, BF Model Option has no input array
            return true;
        }


        /// <summary>
        /// Has nothing of its own to compute and always reports success.
        /// </summary>
        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            return true;
        }

        public override void RemoveServiceProvidedData(Boolean includeAssumptions)
        {
        }

        /// <summary>
        /// Restores the four options from the paid-named and Mack keys. Any key that is missing
        /// becomes an empty string, and the incurred keys are not read.
        /// </summary>
        public override Boolean LoadFromProjectKVPs(Dictionary<String, String> KVPInfo, Int32 SegmentIndex = ModelExtensions.NoneIndex)
        {

            String KeyName = null;
            String CurrentValue = null;

            KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "MackExposureBase";
            CurrentValue = KVPInfo.ContainsKey(KeyName) ? KVPInfo[KeyName] : String.Empty;
            // The Method_PaidBF_ExposureBase lookup that follows replaces this value, even with an
            // empty string when that key is absent.
            _PaidBF_ExposureBase = CurrentValue;

            KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidBF_ExposureBase";
            CurrentValue = KVPInfo.ContainsKey(KeyName) ? KVPInfo[KeyName] : String.Empty;
            _PaidBF_ExposureBase = CurrentValue;



            KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidBF_EnableRatioDist";
            CurrentValue = KVPInfo.ContainsKey(KeyName) ? KVPInfo[KeyName] : String.Empty;
            // The comparison ignores case, so "Yes" or "YES" gives true, while a missing key or
            // any other text gives false.
            _PaidBF_EnableRatioDist = CurrentValue.ToLower() == "yes";


            KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidBF_RatioDist";
            CurrentValue = KVPInfo.ContainsKey(KeyName) ? KVPInfo[KeyName] : String.Empty;
            _PaidBF_RatioDist = CurrentValue;

            KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidBF_BfModel";
            CurrentValue = KVPInfo.ContainsKey(KeyName) ? KVPInfo[KeyName] : String.Empty;
            _PaidBF_BfModel = CurrentValue;



            // The fields are assigned directly, so no setter side effects run during the load.
            return base.LoadFromProjectKVPs(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// The same four calls run for loading and saving, since isLoading is not consulted here.
        /// The quoted names are the stored keys, so renaming one changes the stored format.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {

            serializer.Serialize(() => _PaidBF_ExposureBase, "ExposureBase");
            serializer.Serialize(() => _PaidBF_EnableRatioDist, "EnableRatioDist");
            serializer.Serialize(() => _PaidBF_RatioDist, "RatioDist");
            serializer.Serialize(() => _PaidBF_BfModel, "BfModel");
        }

        /// <summary>
        /// Returns true at once when no service types are given. Otherwise each failing check adds
        /// a validation item and clears the result, and checking continues so that every problem
        /// gets reported.
        /// </summary>
        public override Boolean ValidateData(ModelClass ForClass = ModelClass.All, params ModelExecutionTypes[] ForServiceType)
        {
            Boolean isvalid = true;

            if (ForServiceType == null || ForServiceType.Length == 0)
                return isvalid;


            // These are direct casts, so an object of another type throws InvalidCastException
            // instead of yielding null.
            ExposureTable ExposureInstance = (ExposureTable)SegmentOwner.FindObjectFromExportID(eDataObjectType.Premiums_And_Exposures);
            Triangle CumPaidLossTriangle = (Triangle)SegmentOwner.FindObjectFromExportID(eDataObjectType.Paid_Loss_Cumulative);
            // One flag per triangle row, true when that row holds at least one non-NaN value.
            Boolean[] CumPaidLossTriangleRowHasData = CumPaidLossTriangle.AnyRowsWhereDataPart(dataPart => !Double.IsNaN(dataPart));
            Triangle CumIncdLossTriangle = (Triangle)SegmentOwner.FindObjectFromExportID(eDataObjectType.Incd_Loss_Cumulative);
            Boolean[] CumIncdLossTriangleRowHasData = CumIncdLossTriangle.AnyRowsWhereDataPart(dataPart => !Double.IsNaN(dataPart));


            //  In some but maybe not all cases, when the divisor at a particular column is missing, 
            //  the column of predictions is also missing.Is that what we want?

            if (PaidBF_ExposureBase == "Premiums")
            {
                // validate need for premiums entry from Paid Loss
                if (ForServiceType.Contains(ModelExecutionTypes.Paid_ODP_BF))
                {
                    // Fails when the premium column (Col2Data) has no user input, or when its
                    // length matches the triangle and a row with loss data has a NaN premium. For
                    // example, row flags [true, true, false] with premiums [1000, NaN, NaN] fail
                    // at row 1. When the lengths differ, only the user-input test applies.
                    if (!ExposureInstance.Col2Data.ContainsUserInput() ||
                        (ExposureInstance.Col2Data != null &&
                        ExposureInstance.Col2Data.Length == CumPaidLossTriangleRowHasData.Length &&
                        Enumerable.Range(0, CumPaidLossTriangleRowHasData.Length).Any(i =>
                            CumPaidLossTriangleRowHasData[i] && Double.IsNaN(ExposureInstance.Col2Data[i])
                            )
                        )
                    )
                    {
                        // The item records the full service name, the segment name and the options
                        // table, and passes this object as the source.
                        Validation.AddItem(Validation.FullNameMap[ModelExecutionTypes.Paid_ODP_BF], SegmentOwner.Name, "ODP Model Options - Bornhuetter-Ferguson - Paid", " When Premiums are selected for the Exposure Base, entries are needed in the Ultimate Premiums table, where there are entries in corresponding rows in the Paid Loss triangle", this);
                        isvalid = false;
                    }
                }

                // validate need for premiums entry from Incd Loss
                if (ForServiceType.Contains(ModelExecutionTypes.Incurred_ODP_BF))
                {
                    // The same premium test as the paid check, but against the rows of the
                    // cumulative incurred triangle.
                    if (!ExposureInstance.Col2Data.ContainsUserInput() ||
                        (ExposureInstance.Col2Data != null &&
                        ExposureInstance.Col2Data.Length == CumIncdLossTriangleRowHasData.Length &&
                        Enumerable.Range(0, CumIncdLossTriangleRowHasData.Length).Any(i =>
                            CumIncdLossTriangleRowHasData[i] && Double.IsNaN(ExposureInstance.Col2Data[i])
                            )
                        )
                    )
                    {
                        Validation.AddItem(Validation.FullNameMap[ModelExecutionTypes.Incurred_ODP_BF], SegmentOwner.Name, "ODP Model Options - Bornhuetter-Ferguson - Incurred", " When Premiums are selected for the Exposure Base, entries are needed in the Ultimate Premiums table, where there are entries in corresponding rows in the Incurred Loss triangle", this);
                        isvalid = false;
                    }

                }
            }
            else if (PaidBF_ExposureBase == "Exposures")
            {
                // Validate need for exposures entry from Paid Loss
                if (ForServiceType.Contains(ModelExecutionTypes.Paid_ODP_BF))
                {
                    // With Exposures as the base, the exposure column (Col3Data) must have values
                    // on every row where the paid triangle has data.
                    if (!ExposureInstance.Col3Data.ContainsUserInput() ||
                        (ExposureInstance.Col3Data != null &&
                        ExposureInstance.Col3Data.Length == CumPaidLossTriangleRowHasData.Length &&
                        Enumerable.Range(0, CumPaidLossTriangleRowHasData.Length).Any(i =>
                        CumPaidLossTriangleRowHasData[i] && Double.IsNaN(ExposureInstance.Col3Data[i])
                        )
                        )
                    )
                    {
                        Validation.AddItem(Validation.FullNameMap[ModelExecutionTypes.Paid_ODP_BF], SegmentOwner.Name, "ODP Model Options - Bornhuetter-Ferguson - Paid", " When Exposures are selected for the Exposure Base, entries are needed in the Exposures table, where there are entries in corresponding rows in the Paid Loss triangle", this);
                        isvalid = false;
                    }
                }
                // Validate need for exposures entry from Incd Loss
                if (ForServiceType.Contains(ModelExecutionTypes.Incurred_ODP_BF))
                {
                    // The same exposure test, run against the incurred triangle's row flags.
                    if (!ExposureInstance.Col3Data.ContainsUserInput()
                        || (ExposureInstance.Col3Data != null &&
                            ExposureInstance.Col3Data.Length == CumIncdLossTriangleRowHasData.Length &&
                            Enumerable.Range(0, CumIncdLossTriangleRowHasData.Length).Any(i =>
                                CumIncdLossTriangleRowHasData[i] && Double.IsNaN(ExposureInstance.Col3Data[i])
                                )
                         )
                    )
                    {
                        Validation.AddItem(Validation.FullNameMap[ModelExecutionTypes.Incurred_ODP_BF], SegmentOwner.Name, "ODP Model Options - Bornhuetter-Ferguson - Incurred", " When Exposures are selected for the Exposure Base, entries are needed in the Exposures table, where there are entries in corresponding rows in the Incurred Loss triangle", this);
                        isvalid = false;
                    }

                }
            }
            // Returns false if any check above added a validation item.
            return isvalid;
        }

        #endregion
    }
}
