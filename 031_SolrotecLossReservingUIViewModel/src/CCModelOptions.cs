/*
 * Holds the Cape Cod model settings of one segment, as two parallel sets for paid and incurred
 * data: exposure base, BF model, trend factor option and decay rate, each string option paired
 * with an enabled flag. Public setters store the value and raise a property change notification.
 * SetToDefaultValues, LoadFromProjectKVPs and Serialize write the backing fields directly, so they
 * raise none. AddToMatlabInput and LoadFromProjectKVPs move the same eight values out to and back
 * from a string dictionary whose keys carry a segment prefix. ValidateData checks the two decay
 * rates only for the execution types the caller asks about.
 */
using SyvaLio;
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;


namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Table subclass whose eight option values share one key scheme for export and load; the
    /// enabled flags are left out of export, load and serialization.
    /// </summary>
    public class CCModelOptions : Table
    {

        /// <summary>
        /// Backing fields that the default, load and serialize paths write without going through
        /// the notifying setters.
        /// </summary>
        private string _IncdCC_ExposureBase;
        private string _IncdCC_BfModel;
        private string _IncdCC_TrendFactorsOpt;
        /// <summary>
        /// Decay rates are expected to lie in 0..1 inclusive; only ValidateData enforces this.
        /// </summary>
        private double _IncdCC_DecayRate;
        private string _PaidCC_ExposureBase;
        private string _PaidCC_BfModel;
        private string _PaidCC_TrendFactorsOpt;
        private double _PaidCC_DecayRate;
        public string IncdCC_ExposureBase
        {
            get { return _IncdCC_ExposureBase; }
            // Accepts any string, including null or empty; no check against the allowed option
            // values happens here.
            set { _IncdCC_ExposureBase = value; OnPropertyChanged(() => IncdCC_ExposureBase); }
        }
        /// <summary>
        /// Enabled flags start true and persist only in memory, since no export, load or serialize
        /// step here reads or writes them.
        /// </summary>
        private bool _IncdCC_ExposureBase_Enabled = true;
        public bool IncdCC_ExposureBase_Enabled
        {
            get { return _IncdCC_ExposureBase_Enabled; }
            set { _IncdCC_ExposureBase_Enabled = value; OnPropertyChanged(() => IncdCC_ExposureBase_Enabled); }
        }
        public string IncdCC_BfModel
        {
            get { return _IncdCC_BfModel; }
            set { _IncdCC_BfModel = value; OnPropertyChanged(() => IncdCC_BfModel); }
        }
        private bool _IncdCC_BfModel_Enabled = true;
        public bool IncdCC_BfModel_Enabled
        {
            get { return _IncdCC_BfModel_Enabled; }
            set { _IncdCC_BfModel_Enabled = value; OnPropertyChanged(() => IncdCC_BfModel_Enabled); }
        }
        public string IncdCC_TrendFactorsOpt
        {
            get { return _IncdCC_TrendFactorsOpt; }
            set { _IncdCC_TrendFactorsOpt = value; OnPropertyChanged(() => IncdCC_TrendFactorsOpt); }
        }
        private bool _IncdCC_TrendFactorsOpt_Enabled = true;
        public bool IncdCC_TrendFactorsOpt_Enabled
        {
            get { return _IncdCC_TrendFactorsOpt_Enabled; }
            set { _IncdCC_TrendFactorsOpt_Enabled = value; OnPropertyChanged(() => IncdCC_TrendFactorsOpt_Enabled); }
        }
        /// <summary>
        /// Any double is stored here; an out-of-range rate such as 1.5 is accepted now and reported
        /// later by ValidateData.
        /// </summary>
        public double IncdCC_DecayRate
        {
            get { return _IncdCC_DecayRate; }
            set { _IncdCC_DecayRate = value; OnPropertyChanged(() => IncdCC_DecayRate); }
        }
        public string PaidCC_ExposureBase
        {
            get { return _PaidCC_ExposureBase; }
            set { _PaidCC_ExposureBase = value; OnPropertyChanged(() => PaidCC_ExposureBase); }
        }
        private bool _PaidCC_ExposureBase_Enabled = true;
        public bool PaidCC_ExposureBase_Enabled
        {
            get { return _PaidCC_ExposureBase_Enabled; }
            set { _PaidCC_ExposureBase_Enabled = value; OnPropertyChanged(() => PaidCC_ExposureBase_Enabled); }
        }
        public string PaidCC_BfModel
        {
            get { return _PaidCC_BfModel; }
            set { _PaidCC_BfModel = value; OnPropertyChanged(() => PaidCC_BfModel); }
        }
        private bool _PaidCC_BfModel_Enabled = true;
        public bool PaidCC_BfModel_Enabled
        {
            get { return _PaidCC_BfModel_Enabled; }
            set { _PaidCC_BfModel_Enabled = value; OnPropertyChanged(() => PaidCC_BfModel_Enabled); }
        }
        public string PaidCC_TrendFactorsOpt
        {
            get { return _PaidCC_TrendFactorsOpt; }
            set { _PaidCC_TrendFactorsOpt = value; OnPropertyChanged(() => PaidCC_TrendFactorsOpt); }
        }
        private bool _PaidCC_TrendFactorsOpt_Enabled = true;
        public bool PaidCC_TrendFactorsOpt_Enabled
        {
            get { return _PaidCC_TrendFactorsOpt_Enabled; }
            set { _PaidCC_TrendFactorsOpt_Enabled = value; OnPropertyChanged(() => PaidCC_TrendFactorsOpt_Enabled); }
        }
        public double PaidCC_DecayRate
        {
            get { return _PaidCC_DecayRate; }
            set { _PaidCC_DecayRate = value; OnPropertyChanged(() => PaidCC_DecayRate); }
        }
        /// <summary>
        /// Does not call SetToDefaultValues, so the strings stay null and both rates stay 0.0 until
        /// loaded, deserialized or defaulted.
        /// </summary>
        public CCModelOptions() { }

        /// <summary>
        /// Defaults are applied after the base constructor runs, then CalculationsON is switched
        /// on.
        /// </summary>
        public CCModelOptions(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
        {
            SetToDefaultValues();
            CalculationsON = true;
        }
        public override eDataObjectType GetObjectExportID()
        {
            return eDataObjectType.CC_ModelOptions;
        }
        public override bool RenderToExcel()
        {
            return true;
        }
        /// <summary>
        /// Runs the base defaults first, then gives both sides identical values: "Premiums",
        /// "Deterministic", "Input1" and a decay rate of 0.9.
        /// </summary>
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            _PaidCC_ExposureBase = "Premiums";
            _PaidCC_BfModel = "Deterministic";
            _PaidCC_TrendFactorsOpt = "Input1";
            _PaidCC_DecayRate = 0.9;
            _IncdCC_ExposureBase = "Premiums";
            _IncdCC_BfModel = "Deterministic";
            _IncdCC_TrendFactorsOpt = "Input1";
            _IncdCC_DecayRate = 0.9;
        }
        /// <summary>
        /// Each key is the segment prefix plus "Method_" plus the option name, so the paid and
        /// incurred sets for different segments don't collide. AddOrUpdate overwrites a key already
        /// in the dictionary, and the method returns whatever the base export returns.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string strKey = null;
            string strValue = null;
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_ExposureBase";
            strValue = _PaidCC_ExposureBase;
            KVPInfo.AddOrUpdate(strKey, strValue);
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_BfModel";
            strValue = _PaidCC_BfModel;
            KVPInfo.AddOrUpdate(strKey, strValue);
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_TrendFactorsOpt";
            strValue = _PaidCC_TrendFactorsOpt;
            KVPInfo.AddOrUpdate(strKey, strValue);
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_DecayRate";
            // The invariant culture keeps the decimal point fixed, so 0.9 is written as "0.9" even
            // where the user's culture would format it as "0,9".
            strValue = _PaidCC_DecayRate.ToString(System.Globalization.CultureInfo.InvariantCulture);
            KVPInfo.AddOrUpdate(strKey, strValue);
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_ExposureBase";
            strValue = _IncdCC_ExposureBase;
            KVPInfo.AddOrUpdate(strKey, strValue);
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_BfModel";
            strValue = _IncdCC_BfModel;
            KVPInfo.AddOrUpdate(strKey, strValue);
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_TrendFactorsOpt";
            strValue = _IncdCC_TrendFactorsOpt;
            KVPInfo.AddOrUpdate(strKey, strValue);
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_DecayRate";
            strValue = _IncdCC_DecayRate.ToString(System.Globalization.CultureInfo.InvariantCulture);
            KVPInfo.AddOrUpdate(strKey, strValue);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Reads the same keys that AddToMatlabInput writes, so the two methods must stay in step
        /// whenever an option is added or renamed.
        /// </summary>
        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string strKey = null;
            string strValue = null;
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_ExposureBase";
            // A missing key yields an empty string, not the "Premiums" default, so a project saved
            // without this option loads with a blank value.
            strValue = KVPInfo.ContainsKey(strKey) ? KVPInfo[strKey] : string.Empty;
            _PaidCC_ExposureBase = strValue;
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_BfModel";
            strValue = KVPInfo.ContainsKey(strKey) ? KVPInfo[strKey] : string.Empty;
            _PaidCC_BfModel = strValue;
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_TrendFactorsOpt";
            strValue = KVPInfo.ContainsKey(strKey) ? KVPInfo[strKey] : string.Empty;
            _PaidCC_TrendFactorsOpt = strValue;
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCC_DecayRate";
            strValue = KVPInfo.ContainsKey(strKey) ? KVPInfo[strKey] : string.Empty;
            // Passes 0.9 as the second argument, the same value SetToDefaultValues uses, while the
            // string options have no such default.
            _PaidCC_DecayRate = strValue.N_ToDouble(0.9);
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_ExposureBase";
            strValue = KVPInfo.ContainsKey(strKey) ? KVPInfo[strKey] : string.Empty;
            _IncdCC_ExposureBase = strValue;
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_BfModel";
            strValue = KVPInfo.ContainsKey(strKey) ? KVPInfo[strKey] : string.Empty;
            _IncdCC_BfModel = strValue;
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_TrendFactorsOpt";
            strValue = KVPInfo.ContainsKey(strKey) ? KVPInfo[strKey] : string.Empty;
            _IncdCC_TrendFactorsOpt = strValue;
            strKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCC_DecayRate";
            strValue = KVPInfo.ContainsKey(strKey) ? KVPInfo[strKey] : string.Empty;
            _IncdCC_DecayRate = strValue.N_ToDouble(0.9);

            return base.LoadFromProjectKVPs(KVPInfo, SegmentIndex);
        }
        /// <summary>
        /// The same lambda serves both directions, with the serializer reading or writing each
        /// field. The names here have neither the segment prefix nor "Method_", so they differ from
        /// the dictionary keys.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => _PaidCC_ExposureBase, "PaidCC_ExposureBase");
            serializer.Serialize(() => _PaidCC_BfModel, "PaidCC_BfModel");
            serializer.Serialize(() => _PaidCC_TrendFactorsOpt, "PaidCC_TrendFactorsOpt");
            serializer.Serialize(() => _PaidCC_DecayRate, "PaidCC_DecayRate");
            serializer.Serialize(() => _IncdCC_ExposureBase, "IncdCC_ExposureBase");
            serializer.Serialize(() => _IncdCC_BfModel, "IncdCC_BfModel");
            serializer.Serialize(() => _IncdCC_TrendFactorsOpt, "IncdCC_TrendFactorsOpt");
            serializer.Serialize(() => _IncdCC_DecayRate, "IncdCC_DecayRate");
        }

        /// <summary>
        /// Checks only the execution types passed in ForServiceType. If it is empty, nothing is
        /// checked and the result is true.
        /// </summary>
        public override bool ValidateData(DataValidation.ModelClass ForClass = DataValidation.ModelClass.All, params DataValidation.ModelExecutionTypes[] ForServiceType)
        {
            Boolean bIsValid = true;
            
            //  Paid Decay Rate
            if (ForServiceType.Contains(DataValidation.ModelExecutionTypes.Paid_ODP_CAPE_COD))
            {
                // Both ends are allowed: 0 and 1 pass, while -0.1 or 1.2 fail.
                if (_PaidCC_DecayRate < 0 || _PaidCC_DecayRate > 1)
                {
                    string headerName = "ODP Model Options - Cape Cod Model Options - Paid";
                    // Records the error under the full name of the paid Cape Cod execution type
                    // and the owning segment's name, with this object attached.
                    Validation.AddItem(Validation.FullNameMap[DataValidation.ModelExecutionTypes.Paid_ODP_CAPE_COD], SegmentOwner.Name, headerName, "Value for 'Decay Rate' must be between 0 and 1", this);
                    bIsValid = false;
                }
            }

            //  Incurred Decay Rate
            if (ForServiceType.Contains(DataValidation.ModelExecutionTypes.Incurred_ODP_Cape_Cod))
            {
                // Checked on its own, apart from the paid check, so one call can add two
                // validation items when both rates are out of range.
                if (_IncdCC_DecayRate < 0 || _IncdCC_DecayRate > 1)
                {
                    string headerName = "ODP Model Options - Cape Cod Model Options - Incurred";
                    Validation.AddItem(Validation.FullNameMap[DataValidation.ModelExecutionTypes.Incurred_ODP_Cape_Cod], SegmentOwner.Name, headerName, "Value for 'Decay Rate' must be between 0 and 1", this);
                    bIsValid = false;
                }
            }
            // False if either requested check failed; each failure has already been added to
            // Validation.
            return bIsValid;
        }

    }
}
