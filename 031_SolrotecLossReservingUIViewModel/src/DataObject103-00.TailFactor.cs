/*
 * Holds the tail-factor options for one segment's paid, incurred or Mack table and checks the
 * number of extrapolation periods. It moves these options to and from key/value dictionaries and
 * the serializer. Setters raise property-change notifications, and most of them also set or clear
 * LastDataError. ExtrapNYears does not return its stored field as is: its getter derives the value
 * from ForceZeroPeriods and EnableExtrapTail. AddToMatlabInput writes five keys under a segment
 * prefix followed by "Incd_" or "Paid_". LoadFromMatlabResults and LoadFromProjectKVPs read the
 * same keys back through the property setters, so the same checks run on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnevan.Client.Common;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
   public class TailFactor : Table
    {
        private bool _EnableTFDist;
        private string _TFDist;
        private bool _EnableTFCaps;
        private bool _EnableExtrapTail;
        private int _ExtrapNYears;

        public TailFactor()
        {
        }

        public TailFactor(Segment SOwner, Action<Table> action) : base(SOwner, action)
        {
            // These are the distribution names on offer, and SetToDefaultValues selects
            // "Lognormal" from them; defaults are applied only when this constructor is used.
            TFDist_List = new List<string>() { "Lognormal", "Normal" };

            SetToDefaultValues();
        }
        
        /// <summary>
        /// Maps the table type to its export ID; any type other than Paid, Incd or Mack yields
        /// Not_Set, which AddToMatlabInput and LoadFromMatlabResults treat like paid.
        /// </summary>
        public override eDataObjectType GetObjectExportID()
        {
            switch (this.TableTypeEx)
            {
                case TableExtension.eMethodTableTypesEx.Paid:
                    return eDataObjectType.Paid_TailFactorOptions;
                case TableExtension.eMethodTableTypesEx.Incd:
                    return eDataObjectType.Incd_TailFactorOptions;
                case TableExtension.eMethodTableTypesEx.Mack:
                    return eDataObjectType.Mack_TailFactorOptions;
                default:
                    return eDataObjectType.Not_Set;
            }
        }

        /// <summary>
        /// This method resets all object data to its default values.
        /// </summary>
        public override void SetToDefaultValues()
        {
            _EnableTFDist = false;
            _TFDist = "Lognormal";
            _EnableTFCaps = false;
            _EnableExtrapTail = false;
            _EnableExtrapTail_Enabled = true;
            _ExtrapNYears = 0;
            _ExtrapNYears_Enabled = true;

            // The base reset runs after this class has reset its own fields.
            base.SetToDefaultValues();
        }

    public bool EnableTFDist
    {
      get { return _EnableTFDist; }
      set
      {
        _EnableTFDist = value;
        OnPropertyChanged(() => this.EnableTFDist);
      }
    }

    public IList<string> TFDist_List { get; set; }

    public string TFDist
    {
      get { return _TFDist; }
      set
      {
        _TFDist = value;
        LastDataError = null;
        OnPropertyChanged(() => this.TFDist);
      }
    }

    public bool EnableTFCaps
    {
      get { return _EnableTFCaps; }
      set
      {
        _EnableTFCaps = value;
        LastDataError = null;
        OnPropertyChanged(() => this.EnableTFCaps);
      }
    }

    public bool EnableExtrapTail
    {
      get { return _EnableExtrapTail; }
      set
      {
        _EnableExtrapTail = value;
        LastDataError = null;
        OnPropertyChanged(() => this.EnableExtrapTail);
        // ExtrapNYears is announced as well because its getter depends on this flag: with a stored
        // 5 it reads 1 when the flag is off and 5 when on, and with a stored 0 it reads 2 when on.
        OnPropertyChanged(() => this.ExtrapNYears);
      }
    }

    private bool _EnableExtrapTail_Enabled = true;

    public bool EnableExtrapTail_Enabled
    {
      get { return _EnableExtrapTail_Enabled; }
      set
      {
        _EnableExtrapTail_Enabled = value;
        OnPropertyChanged(() => this.EnableExtrapTail_Enabled);
      }
    }

    public int ExtrapNYears
    {
      get
      {
        // Order of precedence: ForceZeroPeriods gives 0, disabled extrapolation gives 1, and
        // enabled extrapolation gives at least 2, whatever is stored.
        if (ForceZeroPeriods) return 0;
        if (!EnableExtrapTail) return 1;
        return Math.Max(2, _ExtrapNYears);
      }
      set
      {
        // The new value is stored before any check, so an out-of-range entry is kept and only
        // reported through LastDataError.
        if (value == _ExtrapNYears) return;
        _ExtrapNYears = value;
        if (ForceZeroPeriods)
        {
          if (value != 0) LastDataError = "The value must be zero";
          return;
        }
        if (_EnableExtrapTail)
        {
          // A stored 0 or 1 is flagged here, while the getter still reports 2.
          if (value < 2) LastDataError = "When 'Enable Extrapolation' is checked the 'Number Extrapolation Periods' value must be greater than 1";
          else LastDataError = null;
          OnPropertyChanged(() => this.ExtrapNYears);
          return;
        }
        // With extrapolation off, only 1 is accepted; any other value leaves the error set and
        // raises no change notification.
        if (value != 1)
        {
          LastDataError = "The value must be 1";
          return;
        }
        OnPropertyChanged(() => this.ExtrapNYears);
        LastDataError = null;
      }
    }


    private string _lastDataError;

    public string LastDataError
    {
      get { return _lastDataError; }
      set
      {
        // The equality guard stops a repeated notification when the same message is set again.
        if (_lastDataError == value) return;
        _lastDataError = value;
        OnPropertyChanged(() => LastDataError);
      }
    }

    private bool _forceZeroPeriods;
    public bool ForceZeroPeriods
    {
      get { return _forceZeroPeriods; }
      set
      {
        if (_forceZeroPeriods == value) return;
        _forceZeroPeriods = value;
        LastDataError = null;
        this.OnPropertyChanged(() => this.ForceZeroPeriods);
        // ExtrapNYears is announced again only when the stored count is nonzero.
        if (_ExtrapNYears != 0) this.OnPropertyChanged(() => this.ExtrapNYears);
      }
    }

    public bool ExtrapNYears_Enabled
    {
      get { return _ExtrapNYears_Enabled; }
      set
      {
        _ExtrapNYears_Enabled = value;
        LastDataError = null;
        OnPropertyChanged(() => this.ExtrapNYears_Enabled);
      }
    }
    public bool _ExtrapNYears_Enabled = true;

        public bool IncurredToFollowPaid { get; set; }


        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // The prefix identifies the segment; incurred tables add "Incd_", and every other type
            // adds "Paid_".
            string VarPrefix = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex);
            if (this.GetObjectExportID() == eDataObjectType.Incd_TailFactorOptions)
            {
                VarPrefix += "Incd_";
            }
            else
            {
                VarPrefix += "Paid_";
            }

            string KeyName = VarPrefix + "EnableTFDist";
            string KeyValue = SpecialConversions.ToYesOrNo(this.EnableTFDist);
            KVPInfo.AddOrUpdate(KeyName, KeyValue);

            KeyName = VarPrefix + "TFDist";
            // When the distribution is disabled, the value sent is "None"; on load, Serialize
            // turns a stored "none" back into disabled with Lognormal.
            KeyValue = this.EnableTFDist ? this.TFDist : "None";
            KVPInfo.AddOrUpdate(KeyName, KeyValue);

            KeyName = VarPrefix + "EnableTFCaps";
            KeyValue = SpecialConversions.ToYesOrNo(this.EnableTFCaps);
            KVPInfo.AddOrUpdate(KeyName, KeyValue);

            KeyName = VarPrefix + "EnableExtrapTail";
            KeyValue = SpecialConversions.ToYesOrNo(this.EnableExtrapTail);
            KVPInfo.AddOrUpdate(KeyName, KeyValue);

            KeyName = VarPrefix + "ExtrapNYears";
            // This exports the derived getter value rather than the stored field, so with
            // extrapolation off it always sends 1.
            KeyValue = this.ExtrapNYears.N_ToScalarString();
            KVPInfo.AddOrUpdate(KeyName, KeyValue);

            // The base class adds its own keys after these.
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
         // Every type other than incurred, including Mack, reads from the "Paid_" prefix, matching
         // AddToMatlabInput.
         string VarPrefix = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + 
            (GetObjectExportID() == eDataObjectType.Incd_TailFactorOptions ? "Incd_" : "Paid_");

         // A key is applied only if it is present, so any missing key leaves the current value
         // unchanged.
         string kvpEntry = $"{VarPrefix}EnableTFDist";
         string kvpValue = string.Empty;
         if (KVPInfo.ContainsKey(kvpEntry))
         {
            kvpValue = KVPInfo[kvpEntry];
            // An empty value reads as false.
            this.EnableTFDist = string.IsNullOrEmpty(kvpValue) ? false : kvpValue.N_FromBool();
         }

         kvpEntry = $"{VarPrefix}TFDist";
         if (KVPInfo.ContainsKey(kvpEntry))
         {
            kvpValue = KVPInfo[kvpEntry];
            this.TFDist = kvpValue;
         }

         kvpEntry = $"{VarPrefix}EnableTFCaps";
         if (KVPInfo.ContainsKey(kvpEntry))
         {
            kvpValue = KVPInfo[kvpEntry];
            this.EnableTFCaps = string.IsNullOrEmpty(kvpValue) ? false : kvpValue.N_FromBool();
         }

         kvpEntry = $"{VarPrefix}EnableExtrapTail";
         if (KVPInfo.ContainsKey(kvpEntry))
         {
            kvpValue = KVPInfo[kvpEntry];
            // EnableExtrapTail is loaded before ExtrapNYears, so the count is checked against the
            // newly loaded flag.
            this.EnableExtrapTail = string.IsNullOrEmpty(kvpValue) ? false : kvpValue.N_FromBool();
         }

         kvpEntry = $"{VarPrefix}ExtrapNYears";
         if (KVPInfo.ContainsKey(kvpEntry))
         {
            kvpValue = KVPInfo[kvpEntry];
            // If parsing fails, temp is 0; that 0 then passes through the setter and, with
            // extrapolation off and no forced zero, is flagged as "must be 1".
            int.TryParse(kvpValue.Trim(), out int temp);
            this.ExtrapNYears = temp;
         }

         return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
      }

      public override void RemoveServiceProvidedData(bool includeAssumptions)
      {
         // Only the base data is removed; the tail-factor options are kept.
         base.RemoveServiceProvidedData(includeAssumptions);
      }
      
      public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
      {
         // Project key/value data is read with the same code as service results.
         return LoadFromMatlabResults(KVPInfo, SegmentIndex);  // since the service returns same file format
      }

        /// <summary>
        /// This method serializes the data in the Matlab object
        /// </summary>
        /// <param name="serializer"></param>
        /// <param name="isLoading"></param>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // ExtrapNYears, EnableTFDist and EnableExtrapTail go through their backing fields,
            // which skips validation and notifications. TFDist and EnableTFCaps go through their
            // properties. ForceZeroPeriods and IncurredToFollowPaid are not written here.
            serializer.Serialize(() => this._ExtrapNYears, "ExtrapNYears");
            serializer.Serialize(() => this._EnableTFDist, "EnableTFDist");
            serializer.Serialize(() => this.TFDist, "TFDist");
            serializer.Serialize(() => this.EnableTFCaps, "EnableTFCaps");
            serializer.Serialize(() => this._EnableExtrapTail, "EnableExtrapTail");

            if (isLoading)
            {
               // The comparison ignores case, so "None", "NONE" and "none" are all converted.
               if (string.Compare(this.TFDist, "none", ignoreCase: true) == 0)
               {
                  // converting old 'none' values to not enabled & default distribution
                  this.EnableTFDist = false;
                  this.TFDist = "Lognormal";
               }
            }
        } // END Serialize

    } //END TailFactor
}
