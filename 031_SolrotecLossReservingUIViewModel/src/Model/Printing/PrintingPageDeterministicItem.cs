/*
 * Represents a printable deterministic project object identified by an RPID. It caches a token
 * built from that ID and the title, plus display attributes looked up through PrintingHelper. The
 * constructor stores the ID through the RPID setter, which normalizes it to its layer-neutral form
 * and rebuilds the token, and then fills the cached fields. Setting Title also rebuilds the token.
 * The icon path is computed lazily from the token, and the other cached attributes are saved and
 * restored by Serialize.
 */
using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel.Helper;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Solrotec.LossReserving.UI.ViewModel.Printing;
using Belnevan.Client.Common;
using Solrotec.ReservePro.ObjectModel;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public abstract class PrintingPageDeterministicItem : PrintingPageItem
    {
        private int _rpid;
        private int _shortId;
        private DataObjectType _dataObjectType;
        private DataObjectStatus _dataObjectStatus;
        private string _dataType1;
        private string _dataType2;
        private string _iconPath;
        private string _statusIconPath;
        /// <summary>
        /// Both setters keep this in step with _rpid and Title, so the token reflects the latest
        /// pair; subclasses can supply their own token type through CreateToken.
        /// </summary>
        protected RPToken _token;

        /// <summary>
        /// Only an input triangle whose RPID equals this value counts as the effective interest
        /// rate table; every other input triangle is treated as a formula-driven assumption.
        /// </summary>
        protected readonly int EffectiveInterestRateTableRpid = 101000802;

        protected PrintingPageDeterministicItem(int rpid, string title) : base(title)
        {
            // Going through the setter stores the layer-neutral ID and creates the token here;
            // InitializeFields then receives the argument as passed, not the converted value.
            RPID = rpid;
            InitializeFields(rpid);
        }

        public int RPID
        {
            get => _rpid;
            set
            {
                // Setting an ID stores its layer-neutral form and immediately replaces the cached
                // token, so the token never pairs an old ID with a newer title.
                _rpid = ReserveproHelper.GetLayerNeutralId(value);
                _token = CreateToken(_rpid, Title);
            }
        }

        public override string Title
        {
            get => base.Title;
            set
            {
                base.Title = value;
                _token = CreateToken(_rpid, value);
            }
        }

        public RPToken Token
        {
            get
            {
                // If the token is still null on first read, it is built here from the current ID
                // and title and cached for later reads.
                if (_token == null)
                    _token = CreateToken(RPID, Title);
                return _token;
            }
        }

        public override int ShortId => _shortId;

        public virtual DataObjectType ItemDataObjectType => _dataObjectType;

        public virtual DataObjectStatus ItemDataObjectStatus => _dataObjectStatus;

        public override string ItemDataType1 => _dataType1;

        public override string ItemDataType2 => _dataType2;

        /// <summary>
        /// The icon path is computed once from the token on first read and then cached;
        /// InitializeFields resets it to null so the next read computes it again. Serialize does
        /// not save it, so after loading it is looked up on demand.
        /// </summary>
        public override string IconPath => _iconPath ?? (_iconPath = GetIconPath());

        public override string StatusIconPath => _statusIconPath;

        protected virtual RPToken CreateToken(int id, string name)
        {
            return new RPToken(id, name);
        }

        /// <summary>
        /// RPID is saved through the property rather than the field; the token and icon path are
        /// not saved, since they are derived from other values.
        /// </summary>
        public override void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => RPID, "PrintingPageDeterministicItem_RPID");
            s.Serialize(() => _shortId, "PrintingPageDeterministicItem_ShortId");
            s.Serialize(() => _dataObjectType, "PrintingPageDeterministicItem_DataObjectType");
            s.Serialize(() => _dataObjectStatus, "PrintingPageDeterministicItem_DataObjectStatus");
            s.Serialize(() => _dataType1, "PrintingPageDeterministicItem_DataType1");
            s.Serialize(() => _dataType2, "PrintingPageDeterministicItem_DataType2");
            s.Serialize(() => _statusIconPath, "PrintingPageDeterministicItem_StatusIconPath");
        }

        public override bool IsDeterministic()
        {
            return true;
        }

        protected void InitializeFields(int rpid)
        {
            // An RPID of -1 skips every lookup, leaving the short ID, type, status, data types and
            // status icon at their defaults (zero, default enum values, null).
            if (rpid != -1)
            {
                _shortId = PrintingHelper.GetShortId(rpid);
                _dataObjectType = PrintingHelper.GetDataObjectType(rpid);
                // Status and status icon come from the current project, so they reflect that
                // project at the time the item is constructed.
                _dataObjectStatus = PrintingHelper.GetCurrentProject().GetDataObjectStatus(rpid);
                _dataType1 = PrintingHelper.GetTableType1(rpid);
                // The second data type is derived from the object type just looked up, not from
                // the ID.
                _dataType2 = PrintingHelper.GetTableType2(_dataObjectType);
                _iconPath = null;
                _statusIconPath = PrintingHelper.GetStatusIconPath(PrintingHelper.GetCurrentProject(), rpid);
            }
        }

        protected virtual string GetIconPath()
        {
            return TableListViewModel.GetIconPath(Token);
        }

        public override void Apply(IPrintingItemVisitor visitor)
        {
            visitor.Visit(this);
        }

        public bool IsInputTriangle()
        {
            return (ItemDataObjectType == DataObjectType.Data);
        }

        public bool IsEffectiveInterestRatioTable()
        {
            // Both this check and IsFormulaDrivenAssumption first require a Data object, so both
            // return false for any other type. For a Data item with RPID 101000802 this returns
            // true and the other false; any other Data RPID gives the reverse.
            if (!IsInputTriangle())
                return false;

            return RPID == EffectiveInterestRateTableRpid;
        }

        public bool IsFormulaDrivenAssumption()
        {
            if (!IsInputTriangle())
                return false;

            return RPID != EffectiveInterestRateTableRpid;
        }
    }
}
