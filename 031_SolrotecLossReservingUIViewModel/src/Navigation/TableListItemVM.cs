/*
 * Provides the row view models for the table list, each giving a name, two type captions, an
 * object type, a status and the data a drag carries. The abstract base holds selection and common
 * row data; RPListItemVM wraps a navigation element and StochasticListItemVM wraps a model Node.
 * An RPListItemVM computes its status from the current segment on construction and recomputes it
 * when segment-change or table-change events arrive, raising DataObjectStatus each time. It also
 * renames its element when a matching user-defined object update is published.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Prism.Events;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.Navigation
{
    /// <summary>
    /// IsSelected raises a change only when the value differs; rows that do not override
    /// GetDataObject return null.
    /// </summary>
    public abstract class ListItemVM : BindableBase, IDragSource
    {
        public abstract int ShortID { get; }
        public abstract string Name { get; set; }
        public virtual string IconPath { get { return null; } }
        public object Tag { get; protected set; }
        public virtual DataObject GetDataObject() { return null; }
        public abstract string TableType1 { get; }
        public abstract string TableType2 { get; }
        public abstract DataObjectType DataObjectType { get; }
        public abstract DataObjectStatus DataObjectStatus { get; }
        public bool IsCompilation { get; protected set; }

        private bool _isSelected;

        /// <summary>
        /// The token the row was made for.
        /// </summary>
        public Token Token { get; set; }

        public CatalogItemReference CatalogRef { get; set; }

        public bool IsExportable { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }

    public class RPListItemVM : ListItemVM
    {
        private readonly RPToken _token;
        private INavigationElement _element;
        private DataObjectStatus _status;

        /// <summary>
        /// The element is kept, not copied, so Name reads and writes go to the same element the
        /// navigation tree holds.
        /// </summary>
        public RPListItemVM(INavigationElement element)
        {
            _element = element;
            Tag = element;
            RPID = element.Id;
            UpdateStatus(GetCurrentSegment());

            var eventAgg = ServiceLocator.Current.GetInstance<IEventAggregator>();
            eventAgg.GetEvent<SegmentChangedEvent>().Subscribe(OnSegmentChanged);
            eventAgg.GetEvent<ReserveProDataChangedEvent>().Subscribe(OnRPTableChanged);
            eventAgg.GetEvent<UserDefinedObjectUpdatedEvent>().Subscribe(UpdateUserDefinedObjectName);
            _token = element.Token;
        }

        private void UpdateUserDefinedObjectName(UserDefinedObjectUpdatedEventArgs args)
        {
            //only handle updates to UD objects concerning this navElement
            if (ShortID != args.Id % 1000)
                return;

            //could also be a segment object with the same ID (just outside the project folder)
            if (DataObjectType != args.ObjectType)
                return;

            //just use name in case short name is not set, since NavElement does not have a short name
            if (!string.IsNullOrEmpty(args.ShortName))
            {
                _element.Name = args.ShortName;
            }
            else
            {
                _element.Name = args.Name;
            }

            // An empty property name tells bindings that every property may have changed,
            // refreshing Name and anything derived from it.
            OnPropertyChanged(string.Empty);
        }

        private void OnSegmentChanged(object segment)
        {
            // A payload that is not a Segment falls back to the project's current segment.
            UpdateStatus(segment as Segment ?? GetCurrentSegment());
            OnPropertyChanged(() => DataObjectStatus);
        }

        private Segment GetCurrentSegment()
        {
            return ObjectManager.Instance.ProjectModel?.CurrentLOB;
        }

        private void OnRPTableChanged(object obj)
        {
            // Uses the segment owning the changed view model, or the current segment when the
            // payload is not a VMBase or has no owner.
            var owner = obj as VMBase;
            var segment = owner?.SegmentOwner;
            UpdateStatus(segment ?? GetCurrentSegment());
        }

        /// <summary>
        /// Without a segment the row is treated as non-deletable standard; otherwise the project's
        /// status is used, with an editable user-defined table shown as IsLocked when the segment
        /// has locked it.
        /// </summary>
        private void UpdateStatus(Segment segment)
        {
            if (segment == null)
            {
                _status = DataObjectStatus.NonDeletableStandard;
            }
            else
            {
                _status = segment.Project.GetRPProject().GetDataObjectStatus(RPID);
                if (_status == DataObjectStatus.EditableUserDefined && segment.IsTableLocked(RPID))
                {
                    _status = DataObjectStatus.IsLocked;
                }
            }
            OnPropertyChanged(() => DataObjectStatus);
        }
        
        //RP 270 behavior support for double click
        public int RPID { get; private set; }
        /// <summary>
        /// The last three digits of the id, e.g. an Id of 7004 gives 4; update events are matched
        /// on the same remainder.
        /// </summary>
        public override int ShortID { get { return _element.Id % 1000; } }
        public override string Name { get { return _element.Name; } set { _element.Name = value; OnPropertyChanged("Name"); } }

        public override string IconPath
        {
            get { return TableListViewModel.GetIconPath(_token); }
        }

        public override DataObjectStatus DataObjectStatus { get { return _status; } }

        public override string TableType1
        {
            get { return XEngine.IsUserDefined(RPID) ? "User Defined" : "System"; }
        }
        public override string TableType2
        {
            get { return Belnevan.Client.Common.CatalogItem.ToString(_element.DataObjectType); }
        }

        public override DataObjectType DataObjectType
        {
            get { return _element.DataObjectType; }
        }

        public bool CanBeEditedOrDeleted
        {
            get { return XEngine.IsUserDefined(RPID); }
        }

        public bool CanBeConvertedToFormulaDrivenAssumption
        { 
            // The && order means GetValueShape, which needs a current segment, runs only for
            // user-defined table data.
            get { return XEngine.IsUserDefined(RPID) && DataObjectType == DataObjectType.TableData && GetValueShape() == ValueShape.Grid; }
        }

        protected Prirebex.Model.Interface.ValueShape GetValueShape()
        {
            // Expects a current segment and a table definition for RPID, as both are dereferenced
            // directly.
            return GetCurrentSegment().ObjectDefinitionManager.GetTableDefinition(RPID).Shape;
        }

        public bool CanBeReplicated
        {
            get
            {
                //Table 81 cannot be copied
                if (RPID == 101000023 || RPID == 101000024 || RPID == 101000025 || RPID == 101000026 || RPID == 101000027)
                    return false;

                //Table 33, 39 and 40 cannot be copied
                if (RPID == 301003012 || RPID == 301003021 || RPID == 301003003 || RPID == 301003056 || RPID == 301003028)
                    return false;

                //User can not Save As any HU table
                if (Helper.HistoricalUltimatesHelper.IsHistoricalUltimateTable(RPID))
                    return false;

                // Any id not excluded above can be copied.
                return true;
            }
        }

        public override DataObject GetDataObject()
        {
            // The drag payload holds a token of RPID and the current Name, plus the catalog
            // reference of the table as found in the current segment under the
            // "CatalogItemReference" key.
            var dataObject = new DataObject(new RPToken(RPID, Name));
            var segment = GetCurrentSegment();
            var item = segment.LookupTable(RPID);
            dataObject.SetData("CatalogItemReference", item.CatalogRef);
            return dataObject;
        }
    }

    //Stochastic ListItemVM
    public class StochasticListItemVM : ListItemVM
    {
        private Node _node;

        public StochasticListItemVM(Node node, bool isCompilation)
        {
            IsCompilation = isCompilation;
            _node = node;
            Tag = node;
        }

        /// <summary>
        /// No numeric id applies, so ShortID is always -1 and never matches a user-defined update.
        /// </summary>
        public override int ShortID { get { return -1; } }
        /// <summary>
        /// The title comes from the node and cannot be changed through this row; assignments are
        /// ignored.
        /// </summary>
        public override string Name { get { return _node.Title; } set { } }
        public override string TableType1 { get { return "System"; } }
        public override string TableType2
        {
            get
            {
                return "Model";
            }
        }
        public override DataObjectType DataObjectType { get { return _node.DataObjectType; } }
        public override DataObjectStatus DataObjectStatus { get { return DataObjectStatus.NonDeletableStandard; } }
        public Node Node { get { return _node; } }

        public override DataObject GetDataObject()
        {
            // The payload is a view reference to the node's resolved data path and view type,
            // carrying its title, tag, aggregation flag and this row's compilation flag.
            var vr = new ViewReference(_node.GetFullResolvedDataPath(), _node.ViewType){ Name = _node.Title };
            vr.IsAggregation = _node.IsAggregation();
            vr.Tag = _node.Tag;
            vr.IsCompilation = IsCompilation;
            return new DataObject(vr);
        }
    }
}
