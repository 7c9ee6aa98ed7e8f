using System.Collections.Generic;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Infrastructure;
using CommonServiceLocator;
using SyvaLio;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Belnevan.Client.Common;


namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Bootstrap general model options for one segment, sent to the engine as key-value pairs and
    /// stored in projects. Which engine keys are written depends on whether the table type is Mack
    /// or not.
    /// </summary>
    public class CLModelOptions : Table
    {
        /// <summary>
        /// This field is public and its property raises no change notification, so UI bindings are
        /// not refreshed when it is set in code.
        /// </summary>
        public bool _EnableShiftDist;
        private bool _EnableExpoAdjI;
        private bool _EnableExpoAdjP;
        private int _ChainLatestNI;
        private int _ChainLatestNP;
        private bool _EnableResZeroI;
        private bool _EnableResZeroP;

        private bool _IncdCL_EnableLimitIncHistorical;
        private bool _IncdCL_EnableLimitIncHistorical_Enabled;
        private bool _IncdCL_EnableLimitIncFuture;
        private bool _IncdCL_EnableLimitIncFuture_Enabled;
        private string _Incd_ResidualOption;
        private bool _Incd_ResidualOption_Enabled;

        private bool _PaidCL_EnableLimitIncHistorical;
        private bool _PaidCL_EnableLimitIncHistorical_Enabled;
        private bool _PaidCL_EnableLimitIncFuture;
        private bool _PaidCL_EnableLimitIncFuture_Enabled;
        private string _Paid_ResidualOption;
        private bool _Paid_ResidualOption_Enabled;

        private bool _EnablePrcsVar;
        private string _PrVrDist;
        private bool _PrVrDist_Enabled;

        private string _Title;

        public bool EnableShiftDist
        {
            get { return _EnableShiftDist; }
            set { _EnableShiftDist = value; }
        }

        /// <summary>
        /// Analysis/Adjustment: Enable Exposure Adjustment on Incurred Data section.
        /// </summary>
        public bool EnableExpoAdjI
        {
            get { return _EnableExpoAdjI; }
            set
            {
                _EnableExpoAdjI = value;
                OnPropertyChanged(() => EnableExpoAdjI);
            }
        }

        /// <summary>
        /// Analysis/Adjustment: Enable Exposure Adjustment on Paid Data.
        /// </summary>
        public bool EnableExpoAdjP
        {
            get { return _EnableExpoAdjP; }
            set
            {
                _EnableExpoAdjP = value;
                OnPropertyChanged(() => EnableExpoAdjP);
            }
        }

        /// <summary>
        /// Analysis/Adjustment: Number of Recent Latest Link Ratios to Average for the selection period for Incurred data.
        /// </summary>
        public int ChainLatestNI
        {
            get { return _ChainLatestNI; }
            set
            {
                _ChainLatestNI = value;
                OnPropertyChanged(() => ChainLatestNI);
            }
        }

        /// <summary>
        /// Analysis/Adjustment: Number of recent Latest Link Ratios to average for the selection period for Paid data.
        /// </summary>
        public int ChainLatestNP
        {
            get { return _ChainLatestNP; }
            set
            {
                _ChainLatestNP = value;
                OnPropertyChanged(() => ChainLatestNP);
            }
        }

        /// <summary>
        /// Exclude Zero-valued latest cumulative losses from Incurred Loss Development factor selections.
        /// </summary>
        public bool EnableResZeroI
        {
            get { return _EnableResZeroI; }
            set
            {
                _EnableResZeroI = value;
                OnPropertyChanged(() => EnableResZeroI);
            }
        }

        /// <summary>
        /// Exclude Zero values in diagonal from Paid Loss Development factor selections.
        /// </summary>
        public bool EnableResZeroP
        {
            // For Mack options this always reads true, whatever was stored, so the exported
            // Paid_ResZero keys are always Yes for Mack.
            get { return ((_ExportID == eDataObjectType.Mack_ModelOptions) || _EnableResZeroP); }
            set
            {
                _EnableResZeroP = value;
                OnPropertyChanged(() => EnableResZeroP);
            }
        }
        /// <summary>
        /// For multiple reinsurance triangles, limit the number of years to use in the following procedures:
        /// 1. Loss Development Method with Detrending for Limited and Unlimited Losses
        /// 2. Bornhuetter-Ferguson Method for Limited and Unlimited Losses
        /// 3. Cape Cod Method
        /// Yes means the years with data in each triangle are used rather than the effective reinsurance analysis period.
        /// </summary>
        public bool IncdCL_EnableLimitIncHistorical
        {
            get { return _IncdCL_EnableLimitIncHistorical; }
            set
            {
                _IncdCL_EnableLimitIncHistorical = value;
                OnPropertyChanged(() => IncdCL_EnableLimitIncHistorical);
            }
        }

        /// <summary>
        /// Determines if the IncdCL_EnableLimitIncHistorical is enabled or disabled.  This variable was introduced
        /// to replace hard-coded behavior within the UI.
        /// </summary>
        public bool IncdCL_EnableLimitIncHistorical_Enabled
        {
            get { return _IncdCL_EnableLimitIncHistorical_Enabled; }
            set
            {
                _IncdCL_EnableLimitIncHistorical_Enabled = value;
                OnPropertyChanged(() => IncdCL_EnableLimitIncHistorical_Enabled);
            }
        }

        /// <summary>
        /// For multiple reinsurance triangles, limit the number of years to use in the following procedures:
        /// 1. Loss Development Method with Detrending for Limited and Unlimited Losses
        /// 2. Bornhuetter-Ferguson Method for Limited and Unlimited Losses
        /// 3. Cape Cod Method
        /// Yes means the annual limited incurred losses rates are projected.
        /// </summary>
        public bool IncdCL_EnableLimitIncFuture
        {
            get { return _IncdCL_EnableLimitIncFuture; }
            set
            {
                _IncdCL_EnableLimitIncFuture = value;
                OnPropertyChanged(() => IncdCL_EnableLimitIncFuture);
            }
        }

        /// <summary>
        ///  Determines if the IncdCL_EnableLimitIncFuture is enabled or disabled.  This variable was introduced
        ///  to replace hard-coded behavior within the UI.
        /// </summary>
        public bool IncdCL_EnableLimitIncFuture_Enabled
        {
            get { return _IncdCL_EnableLimitIncFuture_Enabled; }
            set
            {
                _IncdCL_EnableLimitIncFuture_Enabled = value;
                OnPropertyChanged(() => IncdCL_EnableLimitIncFuture_Enabled);
            }
        }

        /// <summary>
        /// Defines how to calculate unpaid losses, either as the aggregated expected incremental values (AccidentUsed=false) 
        /// or as the averaged residual expected (AccidentUsed=true).
        /// </summary>
        public string Incd_ResidualOption
        {
            get { return _Incd_ResidualOption; }
            set
            {
                _Incd_ResidualOption = value;
                OnPropertyChanged(() => Incd_ResidualOption);
            }
        }

        /// <summary>
        /// Determines if the Incd_ResidualOption is enabled or disabled.  This variable was introduced
        /// to replace hard-coded behavior within the UI.
        /// </summary>
        public bool Incd_ResidualOption_Enabled
        {
            get { return _Incd_ResidualOption_Enabled; }
            set
            {
                _Incd_ResidualOption_Enabled = value;
                OnPropertyChanged(() => Incd_ResidualOption_Enabled);
            }
        }

        /// <summary>
        /// For triangles with multiple reinsurance terms, limit the number of years to use in the following procedures:
        /// 1. Loss Development Method with Detrending for Limited and Unlimited Losses
        /// 2. Bornhuetter-Ferguson Method for Limited and Unlimited Losses
        /// 3. Cape Cod Method
        /// Yes means the years with data in each triangle are used rather than the effective reinsurance analysis period.
        /// </summary>
        public bool PaidCL_EnableLimitIncHistorical
        {
            get { return _PaidCL_EnableLimitIncHistorical; }
            set
            {
                _PaidCL_EnableLimitIncHistorical = value;
                OnPropertyChanged(() => PaidCL_EnableLimitIncHistorical);
            }
        }

        /// <summary>
        /// Determines if the PaidCL_EnableLimitIncHistorical is enabled or disabled.  This variable was introduced
        /// to replace hard-coded behavior within the UI.
        /// </summary>
        public bool PaidCL_EnableLimitIncHistorical_Enabled
        {
            get { return _PaidCL_EnableLimitIncHistorical_Enabled; }
            set
            {
                _PaidCL_EnableLimitIncHistorical_Enabled = value;
                OnPropertyChanged(() => PaidCL_EnableLimitIncHistorical_Enabled);
            }
        }

        /// <summary>
        /// For multiple reinsurance triangles, limit the number of years to use in the following procedures:
        /// 1. Loss Development Method with Detrending for Limited and Unlimited Losses
        /// 2. Bornhuetter-Ferguson Method for Limited and Unlimited Losses
        /// 3. Cape Cod Method
        /// Yes means the end value of the Annual limited incurred losses rate history is used for each future year.
        /// </summary>
        public bool PaidCL_EnableLimitIncFuture
        {
            get { return _PaidCL_EnableLimitIncFuture; }
            set
            {
                _PaidCL_EnableLimitIncFuture = value;
                OnPropertyChanged(() => PaidCL_EnableLimitIncFuture);
            }
        }

        /// <summary>
        /// Determines if the PaidCL_EnableLimitIncFuture is enabled or disabled.  This variable was introduced
        /// to replace hard-coded behavior within the UI.
        /// </summary>
        public bool PaidCL_EnableLimitIncFuture_Enabled
        {
            get { return _PaidCL_EnableLimitIncFuture_Enabled; }
            set
            {
                _PaidCL_EnableLimitIncFuture_Enabled = value;
                OnPropertyChanged(() => PaidCL_EnableLimitIncFuture_Enabled);
            }
        }

        /// <summary>
        /// Defines how to calculate unpaid losses, either as the aggregated expected incremental values (AccidentUsed=false) 
        /// or as the averaged residual expected (AccidentUsed=true).
        /// </summary>
        public string Paid_ResidualOption
        {
            get { return _Paid_ResidualOption; }
            set
            {
                _Paid_ResidualOption = value;
                OnPropertyChanged(() => Paid_ResidualOption);
            }
        }

        /// <summary>
        /// Determines if the Paid_ResidualOption is enabled or disabled.  This variable was introduced
        /// to replace hard-coded behavior within the UI.
        /// </summary>
        public bool Paid_ResidualOption_Enabled
        {
            get { return _Paid_ResidualOption_Enabled; }
            set
            {
                _Paid_ResidualOption_Enabled = value;
                OnPropertyChanged(() => Paid_ResidualOption_Enabled);
            }
        }

        /// <summary>
        /// FLSdscr: Defines if scale process variance is added per the CL method on the paid triangle.
        /// </summary>
        public bool EnablePrcsVar
        {
            get { return _EnablePrcsVar; }
            set
            {
                _EnablePrcsVar = value;
                OnPropertyChanged(() => EnablePrcsVar);
            }
        }

        /// <summary>
        /// Defines the CL paid simulated triangle deviation distribution (N - Normal, G - Gamma, F - noted as f in MatLab - Free, L - LogNormal)
        /// </summary>
        public string PrVrDist
        {
            get { return _PrVrDist; }
            set
            {
                _PrVrDist = value;
                OnPropertyChanged(() => PrVrDist);
            }
        }

        /// <summary>
        ///  Determines if the PrVrDist is enabled or disabled.  This variable was introduced
        ///  to replace hard-coded behavior within the UI.
        /// </summary>
        public bool PrVrDist_Enabled
        {
            get { return _PrVrDist_Enabled; }
            set
            {
                _PrVrDist_Enabled = value;
                OnPropertyChanged(() => PrVrDist_Enabled);
            }
        }

        /// <summary>
        /// Determines if the Incurred options are enabled or disabled.  This variable is used to determine the behavior
        /// of the UI.  Initially, this is hard-coded based on a single case.  In the future, these variable will be 
        /// configurable allowing for a more flexible UI.
        /// </summary>
        public bool IsIncurredEnabled
        {
            // Incurred options are shown only for non-Mack tables, because the Mack model options
            // here describe the paid triangle only.
            get { return TableTypeEx != TableExtension.eMethodTableTypesEx.Mack; }
        }

        /// <summary>
        /// The export ID follows the table type, so it must not be used before the table type is
        /// set. SetToDefaultValues relies on it to choose the title and the paid zero default.
        /// </summary>
        protected override eDataObjectType _ExportID
        {
            get
            {
                if (TableTypeEx == TableExtension.eMethodTableTypesEx.Mack)
                    return  eDataObjectType.Mack_ModelOptions;
                else
                    return  eDataObjectType.CL_ModelOptions;
            }
        }

        public CLModelOptions()
        { }

        /// <summary>
        /// Defaults are applied before calculations are switched on, so filling the fields does not
        /// start a recalculation with half-set values.
        /// </summary>
        public CLModelOptions(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            SetToDefaultValues();

            CalculationsON = true;
        }

        /// <summary>
        /// Defaults are written to the backing fields, so no change notifications fire. The Title
        /// property is the exception and does notify.
        /// </summary>
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();

            _IncdCL_EnableLimitIncHistorical = false;
            _IncdCL_EnableLimitIncFuture = false;
            // The residual options default to "Residuals" for both incurred and paid data.
            _Incd_ResidualOption = "Residuals";

            _PaidCL_EnableLimitIncHistorical = false;
            _PaidCL_EnableLimitIncFuture = false;
            _Paid_ResidualOption = "Residuals";

            _EnablePrcsVar = true;
            _PrVrDist = "Gamma";

            _EnableShiftDist = false;


            _IncdCL_EnableLimitIncHistorical_Enabled = true;
            _IncdCL_EnableLimitIncFuture_Enabled = true;
            _Incd_ResidualOption_Enabled = true;

            _PaidCL_EnableLimitIncHistorical_Enabled = true;
            _PaidCL_EnableLimitIncFuture_Enabled = true;
            _Paid_ResidualOption_Enabled = true;

            _PrVrDist_Enabled = true;

            _EnableExpoAdjP = false;
            _EnableExpoAdjI = false;

            // Mack options default to excluding paid zeros and use the paid-only title. The ODP
            // options leave paid zeros included.
            if(_ExportID == eDataObjectType.Mack_ModelOptions)
            {
                Title = "Mack Bootstrap General Model Options - Paid";
                _EnableResZeroP = true;
            }
            else
            {
                Title = "ODP Bootstrap General Model Options";
                _EnableResZeroP = false;
            }

            _EnableResZeroI = false;

            // A default of 99 for the latest-N averages means the engine averages effectively all
            // available link ratios.
            _ChainLatestNP = 99;
            _ChainLatestNI = 99;
        }

        /// <summary>
        /// Writes every option under the segment prefix, plus "Mack_" for Mack tables, then lets
        /// the base class add its own keys. AddOrUpdate overwrites keys that are already present,
        /// so calling this again replaces earlier values rather than adding duplicates.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string _KeyName = null;
            string _KeyValue = null;

            string name = String.Empty;
            // This name prefix keeps Mack keys apart from ODP keys for the same segment in one
            // shared input dictionary.
            if (TableTypeEx == TableExtension.eMethodTableTypesEx.Mack)
                name = "Mack_";

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Method_IncdCL_EnableLimitIncHistorical";
            _KeyValue = (_IncdCL_EnableLimitIncHistorical) ? "Yes" : "No";
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            // The CL flag is copied to the BF and Cape Cod keys, so all three methods always
            // receive the same historical-limit setting.
            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Method_IncdBF_EnableLimitIncHistorical";
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Method_IncdCC_EnableLimitIncHistorical";
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Method_IncdCL_EnableLimitIncFuture";
            _KeyValue = (_IncdCL_EnableLimitIncFuture) ? "Yes" : "No";
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            // The Future flag is copied in the same way to the BF and Cape Cod keys.
            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Method_IncdBF_EnableLimitIncFuture";
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Method_IncdCC_EnableLimitIncFuture";
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Incd_ResidualOption";
            // This value is passed through unchanged. A null residual option is stored as null.
            _KeyValue = _Incd_ResidualOption;
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Method_PaidCL_EnableLimitIncHistorical";
            _KeyValue = (_PaidCL_EnableLimitIncHistorical) ? "Yes" : "No";
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            // The paid BF and Cape Cod keys likewise mirror the paid CL historical flag.
            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Method_PaidBF_EnableLimitIncHistorical";
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Method_PaidCC_EnableLimitIncHistorical";
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Method_PaidCL_EnableLimitIncFuture";
            _KeyValue = (_PaidCL_EnableLimitIncFuture) ? "Yes" : "No";
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            // The paid BF and Cape Cod keys mirror the paid CL Future flag.
            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Method_PaidBF_EnableLimitIncFuture";
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Method_PaidCC_EnableLimitIncFuture";
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Paid_ResidualOption";
            _KeyValue = _Paid_ResidualOption;
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "EnablePrcsVar";
            _KeyValue = (_EnablePrcsVar) ? "Yes" : "No";
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);


            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "PrVrDist";
            // When process variance is off, the engine gets "None" instead of the chosen
            // distribution, so a stale selection is never sent.
            _KeyValue = (_EnablePrcsVar) ? PrVrDist : "None";
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            // Only Mack exports get this un-prefixed "1"/"0" flag for paid analysis, in addition
            // to the prefixed Yes/No key written next.
            if (_ExportID == eDataObjectType.Mack_ModelOptions)
            {
                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Mack_Paid_Analysis";
                _KeyValue = (_EnableExpoAdjP) ? "1" : "0";
                KVPInfo.AddOrUpdate(_KeyName, _KeyValue);
            }

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Paid_EnableExpoAdj";
            _KeyValue = SpecialConversions.ToYesOrNo(_EnableExpoAdjP);
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Incd_EnableExpoAdj";
            _KeyValue = SpecialConversions.ToYesOrNo(_EnableExpoAdjI);
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            // This key reads the EnableResZeroP property, not the field, so the forced Mack value
            // is the one exported.
            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Paid_ResZero";
            _KeyValue = SpecialConversions.ToYesOrNo(EnableResZeroP);
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Incd_ResZero";
            _KeyValue = SpecialConversions.ToYesOrNo(EnableResZeroI);
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            // Each zero-exclusion flag is written under two key names, ResZero and EnableResZero,
            // with the same value.
            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Paid_EnableResZero";
            _KeyValue = SpecialConversions.ToYesOrNo(EnableResZeroP);
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Incd_EnableResZero";
            _KeyValue = SpecialConversions.ToYesOrNo(EnableResZeroI);
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Paid_ChainLatestN";
            // Latest-N counts are formatted as scalar strings, so the default 99 goes out as a
            // plain number.
            _KeyValue = _ChainLatestNP.N_ToScalarString();
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + name + "Incd_ChainLatestN";
            _KeyValue = _ChainLatestNI.N_ToScalarString();
            KVPInfo.AddOrUpdate(_KeyName, _KeyValue);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Only non-Mack options are read back from the project keys. For Mack options the current
        /// values are left as they are and only the base class loads. Keys are read without the
        /// "Mack_" prefix, which matches what is written for non-Mack tables. Setting the
        /// properties raises change notifications for each value.
        /// </summary>
        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string _KeyName = null;

            string _KeyValueS = null;

            if (_ExportID != eDataObjectType.Mack_ModelOptions)
            {
                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCL_EnableLimitIncHistorical";
                // A missing key gives an empty string, so a missing boolean loads as false and a
                // missing string option loads as empty. It does not fall back to the defaults.
                _KeyValueS = (KVPInfo.ContainsKey(_KeyName)) ? KVPInfo[_KeyName] : string.Empty;
                // The comparison ignores case, so "Yes", "YES" and "yes" all count as true. Any
                // other text counts as false.
                IncdCL_EnableLimitIncHistorical = _KeyValueS.ToLower() == "yes";

                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_IncdCL_EnableLimitIncFuture";
                _KeyValueS = (KVPInfo.ContainsKey(_KeyName)) ? KVPInfo[_KeyName] : string.Empty;
                IncdCL_EnableLimitIncFuture = _KeyValueS.ToLower() == "yes";

                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Incd_ResidualOption";
                _KeyValueS = (KVPInfo.ContainsKey(_KeyName)) ? KVPInfo[_KeyName] : string.Empty;
                Incd_ResidualOption = _KeyValueS;

                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCL_EnableLimitIncHistorical";
                _KeyValueS = (KVPInfo.ContainsKey(_KeyName)) ? KVPInfo[_KeyName] : string.Empty;
                PaidCL_EnableLimitIncHistorical = _KeyValueS.ToLower() == "yes";

                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Method_PaidCL_EnableLimitIncFuture";
                _KeyValueS = (KVPInfo.ContainsKey(_KeyName)) ? KVPInfo[_KeyName] : string.Empty;
                PaidCL_EnableLimitIncFuture = _KeyValueS.ToLower() == "yes";

                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Paid_ResidualOption";
                _KeyValueS = (KVPInfo.ContainsKey(_KeyName)) ? KVPInfo[_KeyName] : string.Empty;
                Paid_ResidualOption = _KeyValueS;

                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "EnablePrcsVar";
                _KeyValueS = (KVPInfo.ContainsKey(_KeyName)) ? KVPInfo[_KeyName] : string.Empty;
                EnablePrcsVar = _KeyValueS.ToLower() == "yes";

                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "PrVrDist";
                _KeyValueS = (KVPInfo.ContainsKey(_KeyName)) ? KVPInfo[_KeyName] : string.Empty;
                PrVrDist = _KeyValueS;

                // EnableShiftDist is read here even though AddToMatlabInput never writes it, so it
                // is found only if some other code stored the key.
                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "EnableShiftDist";
                _KeyValueS = (KVPInfo.ContainsKey(_KeyName)) ? KVPInfo[_KeyName] : string.Empty;
                EnableShiftDist = _KeyValueS.ToLower() == "yes";

                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Paid_EnableExpoAdj";
                _KeyValueS = (KVPInfo.ContainsKey(_KeyName)) ? KVPInfo[_KeyName] : string.Empty; ;
                EnableExpoAdjP = _KeyValueS.ToLower() == "yes"; ;

                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Incd_EnableExpoAdj";
                _KeyValueS = (KVPInfo.ContainsKey(_KeyName)) ? KVPInfo[_KeyName] : string.Empty; ;
                EnableExpoAdjI = _KeyValueS.ToLower() == "yes"; ;

                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Paid_ChainLatestN";
                // A missing latest-N key falls back to 99. A value that is present but not numeric
                // makes Convert.ToInt32 throw a FormatException.
                ChainLatestNP = (KVPInfo.ContainsKey(_KeyName)) ? Convert.ToInt32(KVPInfo[_KeyName]) : 99;

                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Incd_ChainLatestN";
                ChainLatestNI = (KVPInfo.ContainsKey(_KeyName)) ? Convert.ToInt32(KVPInfo[_KeyName]) : 99;

                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Paid_EnableResZero";
                _KeyValueS = (KVPInfo.ContainsKey(_KeyName)) ? KVPInfo[_KeyName] : string.Empty;
                // Loading into the EnableResZeroP setter stores the raw flag. The getter still
                // applies the Mack override afterwards.
                EnableResZeroP = _KeyValueS.ToLower() == "yes";

                _KeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "Incd_EnableResZero";
                _KeyValueS = (KVPInfo.ContainsKey(_KeyName)) ? KVPInfo[_KeyName] : string.Empty;
                EnableResZeroI = _KeyValueS.ToLower() == "yes";
            }

            return base.LoadFromProjectKVPs(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// The same call is used for saving and loading, with isLoading choosing the direction.
        /// Keys must stay unchanged, or existing projects lose these settings. Title and the
        /// _Enabled flags are not persisted, so they come back from defaults.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => IncdCL_EnableLimitIncHistorical, "IncdCL_EnableLimitIncHistorical");
            serializer.Serialize(() => IncdCL_EnableLimitIncFuture, "IncdCL_EnableLimitIncFuture");
            serializer.Serialize(() => Incd_ResidualOption, "Incd_ResidualOption");

            serializer.Serialize(() => PaidCL_EnableLimitIncHistorical, "PaidCL_EnableLimitIncHistorical");
            serializer.Serialize(() => PaidCL_EnableLimitIncFuture, "PaidCL_EnableLimitIncFuture");
            serializer.Serialize(() => Paid_ResidualOption, "Paid_ResidualOption");

            serializer.Serialize(() => EnablePrcsVar, "EnablePrcsVar");
            serializer.Serialize(() => PrVrDist, "PrVrDist");
            serializer.Serialize(() => EnableShiftDist, "EnableShiftDist");

            serializer.Serialize(() => EnableExpoAdjP, "EnableExpoAdjP");
            serializer.Serialize(() => EnableExpoAdjI, "EnableExpoAdjI");

            // The latest-N values are serialized through their fields rather than the properties,
            // so loading them raises no change notification.
            serializer.Serialize(() => _ChainLatestNP, "ChainLatestNP");
            serializer.Serialize(() => _ChainLatestNI, "ChainLatestNI");

            serializer.Serialize(() => EnableResZeroP, "EnableResZeroP");
            serializer.Serialize(() => EnableResZeroI, "EnableResZeroI");
        }

        public override eDataObjectType GetObjectExportID()
        {
            return _ExportID;
        }

        public string Title
        {
            get { return _Title; }
            set
            {
                _Title = value;
                OnPropertyChanged(() => Title);
            }
        }
    }
}
