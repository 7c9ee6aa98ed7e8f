/*
 * Wraps another IObjectDefinitionManager and forwards every call to it, adding a CatalogUpdate
 * stream of its own for creations, updates and deletions. Create methods call the target first and
 * then publish Added using the returned catalog reference. Update methods first read the current
 * definition from the target and rebuild it from the new arguments. If the rebuilt definition
 * equals the stored one, the target is not called and nothing is published; otherwise the target
 * is updated and Modified is published. Delete publishes Deleted only when the target reports
 * success, and all other members pass straight through.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.ReservePro.ObjectModel;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// A proxy object (AKA a "pass through") that implements the UDO events API without doing
    /// event notifications itself.  Serves as a home base for the API logic without worrying
    /// whether a call will do a definition update or not (since a pass through will always
    /// pass to a UDO API function, events will be generated as necessary if the definitions
    /// are different).
    /// </summary>
    public class DefinitionUpdateNotifierProxy : IObjectDefinitionManager
    {
        /// <summary>
        /// Receives every call; this proxy holds no definition state of its own.
        /// </summary>
        private readonly IObjectDefinitionManager _target;
        /// <summary>
        /// Source of the events exposed through CatalogUpdated; only this class pushes into it.
        /// </summary>
        private readonly Subject<CatalogUpdate> _catalogUpdated = new Subject<CatalogUpdate>();

        ///
        /// Construct a notifier proxy backed by the given implementation
        ///
        /// The backing implementation
        public DefinitionUpdateNotifierProxy(IObjectDefinitionManager target)
        {
            _target = target;
        }

        /// <summary>
        /// AsObservable hides the Subject, so subscribers can listen but cannot push updates
        /// themselves.
        /// </summary>
        public IObservable<CatalogUpdate> CatalogUpdated => _catalogUpdated.AsObservable();

        /// <summary>
        /// The update paths have no CatalogItem to hand, so the reference is built from the id,
        /// names and type the caller passed in.
        /// </summary>
        private void NotifyTableDefinitionUpdated(int id, DataObjectType tableType, string name, string shortName, ExhibitType exhibitType = ExhibitType.Undefined)
        {
            _catalogUpdated.OnNext(new CatalogUpdate(new CatalogItemReference(id, name, shortName, tableType), CatalogUpdateType.Modified, exhibitType));
        }

        private void NotifyTableDefinitionCreated(CatalogItemReference tableRef, ExhibitType exhibitType = ExhibitType.Undefined)
        {
            _catalogUpdated.OnNext(new CatalogUpdate(tableRef, CatalogUpdateType.Added, exhibitType));
        }

        public CatalogItem CreateNewArray(int id, string name, string shortName, ValueShape shape, DisplayType dispType,
                                          short decimals, IList<FormulaToken> formula, bool isResizable,
                                          Boolean fdaDisplayTotals = false)
        {
            // The target call comes first, so an exception from it leaves no Added event behind.
            var ci = _target.CreateNewArray(id, name, shortName, shape, dispType, decimals, formula, isResizable, fdaDisplayTotals);
            NotifyTableDefinitionCreated(ci.CatalogRef);
            return ci;
        }

        public void MoveIdToSubGroup(int tableId, int folderId)
        {
            _target.MoveIdToSubGroup(tableId, folderId);
        }

        public int GetNextIndex(DataObjectType objType, int start)
        {
            return _target.GetNextIndex(objType, start);
        }

        public CatalogItem GetCatalogRoot()
        {
            return _target.GetCatalogRoot();
        }

        public CatalogItem GetCatalogEntry(int id, DataObjectType tableType)
        {
            return _target.GetCatalogEntry(id, tableType);
        }

        public ObjectDescription FindExisting(string name, DataObjectType objType)
        {
            return _target.FindExisting(name, objType);
        }

        public ObjectDescription FindExistingDuplicateUdoNameInSystemTables(string name, DataObjectType objType)
        {
            return _target.FindExistingDuplicateUdoNameInSystemTables(name, objType);
        }

        public void UpdateDefinition(int id, string name, string shortName, DisplayType displayType, bool displayDecimals,
                                     IList<FormulaToken> formula, Boolean fdaDisplayTotals = false)
        {
            // The stored definition supplies TableType, Shape and IsResizable below, which callers
            // cannot change here, so the equality check reflects only the editable fields.
            var original = _target.GetTableDefinition(id);
            if (original == null)
            {
                // An id with no stored definition is rejected before anything is sent to the
                // target or published.
                throw new ArgumentException();
            }

            var td = new TableDefinition
            {
                Name = name,
                ShortName = shortName,
                DisplayType = displayType,
                DisplayDecimals = displayDecimals,
                TableType = original.TableType,
                Shape = original.Shape,
                IsResizable = original.IsResizable,
                Formula = formula,
                FdaDisplayTotals = fdaDisplayTotals
            };

            // Equality is decided by TableDefinition.Equals; an unchanged definition returns
            // without calling the target and without any Modified event.
            if (td.Equals(original))
            {
                return;
            }

            _target.UpdateDefinition(id, name, shortName, displayType, displayDecimals, formula, fdaDisplayTotals);
            // The event always reports the object type as UserInput and carries no exhibit type.
            NotifyTableDefinitionUpdated(id, DataObjectType.UserInput, name, shortName);
        }

        public CatalogItem CreateNewExhibit(int id, string name, string shortName, DisplayType displayType,
                                            short decimals, bool hasSdf, IList<FormulaToken> formula, ExhibitType exhibitType)
        {
            var ci = _target.CreateNewExhibit(id, name, shortName, displayType, decimals, hasSdf, formula, exhibitType);
            NotifyTableDefinitionCreated(ci.CatalogRef, exhibitType);
            return ci;
        }

        public void UpdateExhibit(int id, string name, string shortName, DisplayType displayType, short decimals,
                                              bool hasSdf, IList<FormulaToken> formula, ExhibitType exhibitType)
        {
            var original = _target.GetTableDefinition(id);
            if (original == null)
            {
                throw new ArgumentException();
            }

            // Decimals are reduced to a flag for the comparison: 0 gives false, and any other
            // value (for example 2) gives true.
            var td = new TableDefinition
            {
                Name = name,
                ShortName = shortName,
                DisplayType = displayType,
                DisplayDecimals = (0 != decimals),
                ExhibitType = exhibitType,
                HasSDF = hasSdf,
                TableType = original.TableType,
                IsResizable = original.IsResizable,
                Formula = formula,
                Shape = original.Shape
            };
            if (td.Equals(original))
            {

                return;
            }

            _target.UpdateExhibit(id, name, shortName, displayType, decimals, hasSdf, formula, exhibitType);
            // Exhibit updates are reported as Documentation objects and carry the exhibit type, so
            // listeners can tell the kinds of exhibit apart.
            NotifyTableDefinitionUpdated(id, DataObjectType.Documentation, name, shortName, exhibitType);
        }

        public CatalogItem CreateNewMethod(MethodDefinition methodDef)
        {
            var ci = _target.CreateNewMethod(methodDef);
            NotifyTableDefinitionCreated(ci.CatalogRef);
            return ci;
        }

        public void UpdateMethod(MethodDefinition methodDef)
        {
            // A missing Id is looked up as 0 through GetValueOrDefault, and the method returns
            // early when SameDefinition finds the stored method unchanged.
            if (methodDef.SameDefinition(_target.GetMethodDefinition(methodDef.Id.GetValueOrDefault())))
            {
                // if they are identical we don't need to bother doing an update or corrupting history
                return;
            }

            _target.UpdateMethod(methodDef);
            // The reported type is UsrIndex when UltimateIndex is set and PlainMethod otherwise,
            // so listeners see the same split the method definition holds.
            NotifyTableDefinitionUpdated(methodDef.Id.Value, methodDef.UltimateIndex != null ? DataObjectType.UsrIndex : DataObjectType.PlainMethod,
                                        methodDef.Name, methodDef.ShortName);
        }

        public bool IsFormulaValid(int? id, IList<FormulaToken> formula)
        {
            return _target.IsFormulaValid(id, formula);
        }

        public IDictionary<int, string> ValidateFormulas(MethodDefinition methodDef)
        {
            return _target.ValidateFormulas(methodDef);
        }

        public CatalogItem LookupTable(FormulaToken ft)
        {
            return _target.LookupTable(ft);
        }

        public bool DeleteObject(int id, IDictionary<int, IList<string>> dependenciesFoundInAriusIds)
        {
            // The catalog entry is read before deletion so that the Deleted event can carry its
            // reference afterwards.
            var catalogItem = _target.GetCatalogEntry(id, DataObjectType.Unknown);
            // Deleted is published only when the target returns true; a false result is passed
            // back unchanged with no event.
            if (_target.DeleteObject(id, dependenciesFoundInAriusIds))
            {
                _catalogUpdated.OnNext(new CatalogUpdate(catalogItem.CatalogRef, CatalogUpdateType.Deleted));
                return true;
            }
            return false;
        }

        public void NotifyNavigationChanged()
        {
            _target.NotifyNavigationChanged();
        }

        public TableDefinition GetTableDefinition(int rpid)
        {
            return _target.GetTableDefinition(rpid);
        }

        public MethodDefinition GetMethodDefinition(int rpid)
        {
            return _target.GetMethodDefinition(rpid);
        }

        public ValueShape GetFormulaShape(IList<FormulaToken> formula, bool requestRow)
        {
            return _target.GetFormulaShape(formula, requestRow);
        }

        /// <summary>
        /// The preview manager comes back unwrapped, so changes made through it never reach this
        /// proxy's CatalogUpdated stream.
        /// </summary>
        public IObjectDefinitionManager CreatePreviewObjectManager(bool resetUserDefined = false)
        {
            return _target.CreatePreviewObjectManager(resetUserDefined);
        }

        public bool IsSummaryReport(CatalogItem ci)
        {
            return _target.IsSummaryReport(ci);
        }

        public CatalogItem GetParentTable(CatalogItem ci)
        {
            return _target.GetParentTable(ci);
        }

        public void ConvertToFormulaDrivenAssumptionUdo(int id, string name, string shortName)
        {
            // The conversion is forwarded without a CatalogUpdate, so subscribers to this proxy
            // are not told about it.
            _target.ConvertToFormulaDrivenAssumptionUdo(id, name, shortName);
        }

        public Boolean FdaDisplayTotals(int id)
        {
            return _target.FdaDisplayTotals(id);
        }

        public void AddFdaDisplayTotals(int key)
        {
            // Forwarded with no event; the display-totals setting is kept by the target, not here.
            _target.AddFdaDisplayTotals(key);
        }

        public IList<CatalogItem> GetAvailableFloorTables()
        {
            return _target.GetAvailableFloorTables();
        }

        public IList<int> GetFdaRpids()
        {
            return _target.GetFdaRpids();
        }
    }
}
