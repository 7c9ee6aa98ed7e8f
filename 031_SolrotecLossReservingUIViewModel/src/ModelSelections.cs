/*
 * Holds one segment's on/off choices for which loss-reserving methods run, and turns them into a
 * flat boolean vector. Six paid and incurred method flags are stored here; the GLM, Mack and
 * HayneMLE flags are read and written straight through on SegmentOwner. RawData is the one ordered
 * form used by the MATLAB input, project key-value loading and serialization. The static RunLocal
 * switch decides whether that vector and HasSelections cover the seven local flags or all
 * seventeen. Because that switch is shared, changing it changes how every instance exports and
 * counts its selections.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Belnevan.Client.Common;
using ZentaBex.DesktopIntegration.Dtos;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// View model for one segment's method selection. Export, Excel rendering and persistence hooks
    /// are overrides of VMBase.
    /// </summary>
    public class ModelSelections : VMBase
    {
        /// <summary>
        /// Static, so it applies to every instance at once. It defaults to true, which limits
        /// RawData and HasSelections to the seven local flags.
        /// </summary>
        public static bool RunLocal { get; set; } = true;

        private bool _paidCLEnable;
        /// <summary>
        /// The six flags declared from here store their value locally and raise change notification
        /// on every set, even when the value is unchanged.
        /// </summary>
        public bool PaidCLEnable
        {
            get { return _paidCLEnable; }
            set
            {
                _paidCLEnable = value;
                OnPropertyChanged(() => PaidCLEnable);
            }
        }

        private bool _paidBFEnable;
        public bool PaidBFEnable
        {
            get { return _paidBFEnable; }
            set 
            { 
                _paidBFEnable = value;
                OnPropertyChanged(() => PaidBFEnable);
            }
        }

        private bool _paidCCEnable;
        public bool PaidCCEnable
        {
            get { return _paidCCEnable; }
            set 
            { 
                _paidCCEnable = value;
                OnPropertyChanged(() => PaidCCEnable);
            }
        }

        private bool _incdCLEnable;
        public bool IncdCLEnable
        {
            get { return _incdCLEnable; }
            set 
            { 
                _incdCLEnable = value;
                OnPropertyChanged(() => IncdCLEnable);
            }
        }

        private bool _incdBFEnable;
        public bool IncdBFEnable
        {
            get { return _incdBFEnable; }
            set 
            {
                _incdBFEnable = value;
                OnPropertyChanged(() => IncdBFEnable);
            }
        }

        private bool _incdCCEnable;
        public bool IncdCCEnable
        {
            get { return _incdCCEnable; }
            set 
            { 
                _incdCCEnable = value;
                OnPropertyChanged(() => IncdCCEnable);
            }
        }

        /// <summary>
        /// This flag and all below it keep no state here and raise no change notification of their
        /// own. They read and write SegmentOwner's RunInclude, so a null SegmentOwner fails on
        /// access.
        /// </summary>
        public bool GLMPaidEnable
        {
            get { return SegmentOwner.GLM.PaidUltimate.RunInclude; }
            set { SegmentOwner.GLM.PaidUltimate.RunInclude = value; }
        }

        public bool Mack_PaidUltimate
        {
            get { return SegmentOwner.Mack.PaidUltimate.RunInclude; }
            set { SegmentOwner.Mack.PaidUltimate.RunInclude = value; }
        }

        public bool Mack_PaidTimeHorizon
        {
            get { return SegmentOwner.Mack.PaidTimeHorizon.RunInclude; }
            set { SegmentOwner.Mack.PaidTimeHorizon.RunInclude = value; }
        }

        /// <summary>
        /// The eight HayneMLE flags form four groups (BQ, CC, CL, HC). Each group has a Frequency
        /// and a Severity switch.
        /// </summary>
        public bool HayneMLE_BQFrequency
        {
            get { return SegmentOwner.HayneMLE.BQ.Frequency.RunInclude; }
            set { SegmentOwner.HayneMLE.BQ.Frequency.RunInclude = value; }
        }

        public bool HayneMLE_BQSeverity
        {
            get { return SegmentOwner.HayneMLE.BQ.Severity.RunInclude; }
            set { SegmentOwner.HayneMLE.BQ.Severity.RunInclude = value; }
        }

        public bool HayneMLE_CCFrequency
        {
            get { return SegmentOwner.HayneMLE.CC.Frequency.RunInclude; }
            set { SegmentOwner.HayneMLE.CC.Frequency.RunInclude = value; }
        }

        public bool HayneMLE_CCSeverity
        {
            get { return SegmentOwner.HayneMLE.CC.Severity.RunInclude; }
            set { SegmentOwner.HayneMLE.CC.Severity.RunInclude = value; }
        }

        public bool HayneMLE_CLFrequency
        {
            get { return SegmentOwner.HayneMLE.CL.Frequency.RunInclude; }
            set { SegmentOwner.HayneMLE.CL.Frequency.RunInclude = value; }
        }

        public bool HayneMLE_CLSeverity
        {
            get { return SegmentOwner.HayneMLE.CL.Severity.RunInclude; }
            set { SegmentOwner.HayneMLE.CL.Severity.RunInclude = value; }
        }

        public bool HayneMLE_HCFrequency
        {
            get { return SegmentOwner.HayneMLE.HC.Frequency.RunInclude; }
            set { SegmentOwner.HayneMLE.HC.Frequency.RunInclude = value; }
        }

        public bool HayneMLE_HCSeverity
        {
            get { return SegmentOwner.HayneMLE.HC.Severity.RunInclude; }
            set { SegmentOwner.HayneMLE.HC.Severity.RunInclude = value; }
        }

        /// <summary>
        /// True when at least one method in scope is switched on. The scope is the same set of
        /// flags that RawData exports under the current RunLocal value.
        /// </summary>
        public bool HasSelections
        {
            get
            {
                // In local mode the Mack and HayneMLE flags are ignored, so a segment with only
                // those switched on reports no selections.
                if (RunLocal)
                {
                    return PaidCLEnable
                   || PaidBFEnable
                   || PaidCCEnable
                   || IncdCLEnable
                   || IncdBFEnable
                   || IncdCCEnable
                   || GLMPaidEnable;
                }
                else
                {
                    return PaidCLEnable
                  || PaidBFEnable
                  || PaidCCEnable
                  || IncdCLEnable
                  || IncdBFEnable
                  || IncdCCEnable
                  || GLMPaidEnable
                  || Mack_PaidUltimate
                  || Mack_PaidTimeHorizon
                  || HayneMLE_BQFrequency
                  || HayneMLE_BQSeverity
                  || HayneMLE_CCFrequency
                  || HayneMLE_CCSeverity
                  || HayneMLE_CLFrequency
                  || HayneMLE_CLSeverity
                  || HayneMLE_HCFrequency
                  || HayneMLE_HCSeverity;
                }
                

            }
        }

        /// <summary>
        /// Chains to the segment constructor with null, so the instance starts with no owning
        /// segment.
        /// </summary>
        public ModelSelections() : this(null) { }
        public ModelSelections(Segment segment)
            : base(segment)
        {
        }
        /// <summary>
        /// Identifies this object as the ModelSelections kind when it is exported.
        /// </summary>
        public override eDataObjectType GetObjectExportID()
        {
            return eDataObjectType.ModelSelections;
        }

        /// <summary>
        /// Always opts in to Excel rendering.
        /// </summary>
        public override bool RenderToExcel()
        {
            return true;
        }

        /// <summary>
        /// The index order here is the persistence contract shared by the getter, the setter and
        /// the MethodShow string. It runs paid/incurred pairs (CL, BF, CC), then GLM, Mack, and the
        /// HayneMLE frequency/severity pairs. This order differs from the declaration order and
        /// from GetSelectedModels.
        /// </summary>
        public bool[] RawData
        {
            get
            {
                // Local mode returns seven values, indices 0 through 6.
                if (RunLocal)
                {
                    return new bool[]
                       {       
                            PaidCLEnable,
                            IncdCLEnable,
                            PaidBFEnable,
                            IncdBFEnable,
                            PaidCCEnable,
                            IncdCCEnable,
                            GLMPaidEnable
                       };
                }

                // Non-local mode returns seventeen values, indices 0 through 16, with the local
                // seven first. A local vector is therefore a prefix of the full one.
                return new bool[]
                       {       
                            PaidCLEnable,
                            IncdCLEnable,
                            PaidBFEnable,
                            IncdBFEnable,
                            PaidCCEnable,
                            IncdCCEnable,
                            GLMPaidEnable,

                            Mack_PaidUltimate,
                            Mack_PaidTimeHorizon,

                             HayneMLE_BQFrequency,
                             HayneMLE_BQSeverity,
                            
                             HayneMLE_CCFrequency,
                            HayneMLE_CCSeverity ,
                    
                              HayneMLE_CLFrequency,
                              HayneMLE_CLSeverity ,
                       
                               HayneMLE_HCFrequency,
                             HayneMLE_HCSeverity 
                       };
            }
            // Indices 0 through 5 are read unconditionally, so the array must hold at least six
            // values. Each later index is applied only if present, and entries past 16 are
            // ignored.
            set
            {
                PaidCLEnable = value[0];
                IncdCLEnable = value[1];
                PaidBFEnable = value[2];
                IncdBFEnable = value[3];
                PaidCCEnable = value[4];
                IncdCCEnable = value[5];
                // A shorter vector leaves the remaining flags unchanged. For example, a
                // seven-value array updates GLM but keeps the Mack and HayneMLE settings as they
                // were.
                if (value.Length > 6)
                {
                    GLMPaidEnable = value[6];
                }
                if (value.Length > 7)
                {
                    Mack_PaidUltimate = value[7];
                }
                if (value.Length > 8)
                {
                    Mack_PaidTimeHorizon = value[8];
                }
                if (value.Length > 9)
                {
                    HayneMLE_BQFrequency = value[9];
                }
                if (value.Length > 10)
                {
                    HayneMLE_BQSeverity = value[10];
                }
                if (value.Length > 11)
                {
                    HayneMLE_CCFrequency = value[11];
                }
                if (value.Length > 12)
                {
                    HayneMLE_CCSeverity = value[12];
                }
                if (value.Length > 13)
                {
                    HayneMLE_CLFrequency = value[13];
                }
                if (value.Length > 14)
                {
                    HayneMLE_CLSeverity = value[14];
                }
                if (value.Length > 15)
                {
                    HayneMLE_HCFrequency = value[15];
                }
                if (value.Length > 16)
                {
                    HayneMLE_HCSeverity = value[16];
                }
            }
        }

        /// <summary>
        /// Renders RawData as comma-separated Yes/No words in RawData order. For example, in local
        /// mode with only PaidCL and GLM on, the result is "Yes,No,No,No,No,No,Yes".
        /// </summary>
        string GetMatlabMethodShow()
        {
            return string.Join(",", RawData.ToList().Select(v => v ? "Yes" : "No").ToArray());
        }

        /// <summary>
        /// Writes the Yes/No vector under the segment-prefixed MethodShow key, then lets the base
        /// class add its own entries.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // The prefix keeps each segment's MethodShow key distinct when several segments share
            // one dictionary.
            string SegmentPrefix  = Utilities.CreateLOBPrefix(SegmentIndex);
            string labelName = SegmentPrefix + "MethodShow";
            string data = GetMatlabMethodShow();
            // AddOrUpdate replaces any existing value for the key instead of adding a duplicate.
            KVPInfo.AddOrUpdate(labelName, data);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Mirror of AddToMatlabInput. It reads the same prefixed MethodShow key and feeds the
        /// parsed vector through the RawData setter.
        /// </summary>
        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string SegmentPrefix = Utilities.CreateLOBPrefix(SegmentIndex);
            string labelName = SegmentPrefix + "MethodShow";
            // A missing key passes an empty string to the parser instead of skipping the
            // assignment.
            string data = KVPInfo.ContainsKey(labelName) ? KVPInfo[labelName] : string.Empty;
            // The parsed vector goes through the RawData setter, so its first six positions must
            // be present. Positions it lacks keep their current values.
            RawData = data.N_FromRowVectorString<bool>();
            return base.LoadFromProjectKVPs(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Persists and restores selections only through RawData under the name MethodShow. The
        /// vector's length at save time therefore depends on RunLocal.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize<bool>(() => RawData, "MethodShow");
        }

        /// <summary>
        /// Lists display names for the seven local methods only. Mack and HayneMLE flags never
        /// appear, whatever RunLocal is.
        /// </summary>
        public StringList GetSelectedModels()
        {
            StringList selectedModels = new StringList();
            if (PaidCLEnable)
                selectedModels += "Paid Chain Ladder";
            if (PaidBFEnable)
                selectedModels += "Paid Bornhuetter-Ferguson";
            if (PaidCCEnable)
                selectedModels += "Paid Cape Cod";
            if (IncdCLEnable)
                selectedModels += "Incurred Chain Ladder";
            if (IncdBFEnable)
                selectedModels += "Incurred Bornhuetter-Ferguson";
            if (IncdCCEnable)
                selectedModels += "Incurred Cape Cod";
            // The GLM entry is listed last here, matching its position in RawData but not its
            // place among the paid methods.
            if (GLMPaidEnable)
                selectedModels += "Paid Ultimate GLM";

            return selectedModels;
        }
    }
}
