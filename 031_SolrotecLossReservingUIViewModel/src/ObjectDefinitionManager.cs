using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Events;
using Belnevan.Client.Common.Formula;
using Belnevan.Client.Common.Interfaces;
using Prism.Events;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Keeps two override maps keyed by table number (an rpid modulo 1000): shape overrides applied
    /// when a definition is read, and display-total flags for Node-shaped tables. Catalog changes
    /// go to the CatalogUpdated observable and, when an aggregator was given, to the Prism events
    /// as well.
    /// </summary>
    public class ObjectDefinitionManager : IObjectDefinitionManager, INavigationSource
    {
        private readonly UserDefinedObjectUpdatedEvent tableUpdated;
        private readonly UserDefinedObjectCreatedEvent tableCreated;
        private readonly Subject<CatalogUpdate> _catalogUpdated = new Subject<CatalogUpdate>();
        private readonly NavigationSourceChangedEvent navSourceChanged;

        private IDictionary<int, ValueShape> _extendedShapes;

        private IDictionary<int, Boolean> _fdaDisplayTotals;

        /// <summary>
        /// The ability to work with user defined objects of all types (but especially in our case
        /// control tables) is complicated - frequently, the pattern occurs in which we must find
        /// an existing user defined object, update the underlying data structures and, finally,
        /// let the catalog listeners know about the change.
        /// Since reservepro itself is not events-aware, this class dispatches the update
        /// notification events through the event aggregator.
        /// </summary>
        public ObjectDefinitionManager(IEventAggregator eventAggregator = null, IDictionary<int, ValueShape> extendedShapes = null, IDictionary<int, Boolean> fdaDisplayTotals = null)
        {
            // A null map becomes an empty one, so both maps are always non-null and already hold
            // the built-in system table entries.
            _extendedShapes = UpdateShapesForSystemTables(extendedShapes ?? new Dictionary<int, ValueShape>());
            _fdaDisplayTotals = UpdateDisplayTotalsForFdaSystemTables(fdaDisplayTotals ?? new Dictionary<int, Boolean>());

            // Without an aggregator the Prism event fields stay null; every publish uses ?. so the
            // manager still works and only the CatalogUpdated observable reports changes.
            if (eventAggregator == null)
            {
                return;
            }

            tableUpdated = eventAggregator.GetEvent<UserDefinedObjectUpdatedEvent>();
            tableCreated = eventAggregator.GetEvent<UserDefinedObjectCreatedEvent>();
            navSourceChanged = eventAggregator.GetEvent<NavigationSourceChangedEvent>();
        }

        /// <summary>
        /// Mutates and returns the same dictionary. The built-in entries overwrite whatever the
        /// caller passed for those keys, so a caller cannot clear them.
        /// </summary>
        private static IDictionary<int, ValueShape> UpdateShapesForSystemTables(IDictionary<int, ValueShape> dict)
        {
            //Only used to patch old, corrupted model data- do not add new
            int[] overrideScalars =
            {
                51,     // ExtendedShapeUIOverride
                52,     // ExtendedShapeVarUIOverride
            };

            //Only used to patch old, corrupted model data- do not add new
            int[] assumptions =
            {
                7, //ExtendedShapeFdaValueVariationRate
                60, //ExtendedShapeFdaApplicableUltimate
                61, //ExtendedShapeFdaApplicablePremium
                62, //ExtendedShapeFdaChangeInIndex
                63, //ExtendedShapeFdaNumberOfPeriods
                64, //ExtendedShapeFdaChangeInExposure
                91, //ExtendedShapeFdaTrendPattern
                92, //ExtendedShapeFdaExposureBaseStatistic
                93, //ExtendedShapeFdaExpectedProjectedStatistic
                94, //ExtendedShapeFdaExpectedProjectedOverride
                95, //ExtendedShapeFdaExpectedAlsocalculatedilr
                96, //ExtendedShapeFdaExpectedClaimsNumber
                97, //ExtendedShapeFdaExpectedClaimsFrequency
                98, //ExtendedShapeFdaExpectedOverride
                104, //ExtendedShapeFdaActualProjectedStatistic
                105, //ExtendedShapeFdaActualProjectedAlsocalculatedilr
                106, //ExtendedShapeFdaActualClaimsNumber
                107, //ExtendedShapeFdaActualClaimsFrequency
                108, //ExtendedShapeFdaActualClaimsSeverity
                109, //ExtendedShapeFdaClaims
                113, //ExtendedShapeFdaProjectedUltimateStatistic
                115, //ExtendedShapeFdaProjectedOverride
                117, //ExtendedShapeFdaProjectedFloor
                118, //ExtendedShapeFdaLossCostOverride
                119, //ExtendedShapeFdaLossCost
                120, //ExtendedShapeFdaManualRiskLoad
                121, //ExtendedShapeFdaRiskLoad
                122, //ExtendedShapeFdaExpTrendedLossCost
                124, //ExtendedShapeFdaExpectedLossRatio
                128, //ExtendedShapeFdaProjLossCost
                129, //ExtendedShapeFdaProjTrendedLossCost
                130, //ExtendedShapeFdaProjTimeSensitiveLossCost
                139, //ExtendedShapeFdaProjectedLossRatio
                141, //ExtendedShapeFdaProjectedCumulativeClaimSeverity Trended/Applicable/LDFd
                143, //ExtendedShapeFdaProjectedTotalLossRatio
                149, //ExtendedShapeFdaProjectedUltimate
                162, // ExtendedShapeExperienceDevelopedCumulativeClaimSeverity
                164, // ExtendedShapeExperienceDevelopedPureThreshold
                165, // ExtendedShapeExperienceDevelopedLossCost
                166, // ExtendedShapeExperienceDevelopedExcessLossesPerClaim
                167, // ExtendedShapeExperienceDevelopedExcessCasLar
                168, // ExtendedShapeExperienceDevelopedExcessRestoratePremium
                169, // ExtendedShapeExperienceDevelopedTotalExcessLossRatio
                170, // ExtendedShapeExperienceDevelopedPureTotalLossRatio
                171, // ExtendedShapeExperienceDevelopedLossAtPureThreshold
                172, // ExtendedShapeExperienceDevelopedTotalLoss
                173, // ExtendedShapeExperienceDevelopedTotalLossRatio
                174, // ExtendedShapeExperienceDevelopedNetLossRatio
                213, // ExtendedShapeFdaReportedClaimCount
                452, // ExtendedShapeFdaManualRiskLoadContribPremCol
                453, // ExtendedShapeFdaRiskLoadContribPremCol
                464, // ExtendedShapeFdaProjectedCumulativeClaimFrequencyLDFation
                466, // ExtendedShapeFdaProjectedCumulativeClaimSeverityLDFation
            };

            // These keys are forced to Scalar and the list below to Node, regardless of what the
            // stored data said.
            foreach (var scalar in overrideScalars)
            {
                dict[scalar] = ValueShape.Scalar;
            }

            foreach (var assumption in assumptions)
            {
                dict[assumption] = ValueShape.Node;
            }

            return dict;
        }

        /// <summary>
        /// Same pattern as the shape patch: sets the listed keys to true in the given dictionary
        /// and returns it.
        /// </summary>
        private static IDictionary<int, Boolean> UpdateDisplayTotalsForFdaSystemTables(IDictionary<int, Boolean> dict)
        {
            int[] fdaDisplayTotals =
            {
                7, //ExtendedShapeFdaValueVariationRate
                61, //ExtendedShapeFdaApplicablePremium
                62, //ExtendedShapeFdaChangeInIndex
                63, //ExtendedShapeFdaNumberOfPeriods
                64, //ExtendedShapeFdaChangeInExposure
                119, //ExtendedShapeFdaLossCost
                121, //ExtendedShapeFdaRiskLoad
                122, //ExtendedShapeFdaExpTrendedLossCost
                124, //ExtendedShapeFdaExpectedLossRatio
                453, // ExtendedShapeFdaRiskLoadContribPremCol
            };

            foreach (var fdaDisplayTotal in fdaDisplayTotals)
            {
                dict[fdaDisplayTotal] = true;
            }

            return dict;
        }

        /// <summary>
        /// Clearing before re-adding the built-in entries drops overrides for deleted tables.
        /// Entries in newData are applied last, so they may replace a built-in shape.
        /// </summary>
        public void ResetExtendedShapes(IDictionary<int, ValueShape> newData)
        {
            _extendedShapes.Clear();
            UpdateShapesForSystemTables(_extendedShapes);
            if (newData != null)
            {
                foreach (var kvp in newData)
                {
                    _extendedShapes[kvp.Key] = kvp.Value;
                }
            }
        }

        /// <summary>
        /// Unlike shapes, only keys above 500 from newData are kept, and each is folded through
        /// AddFdaDisplayTotals. For example, 1503 is stored as 503, while 453 in newData is ignored
        /// here; it reappears only because it is in the built-in list.
        /// </summary>
        public void ResetFdaDisplayTotals(IDictionary<int, Boolean> newData)
        {
            _fdaDisplayTotals.Clear();
            UpdateDisplayTotalsForFdaSystemTables(_fdaDisplayTotals);
            if (newData != null)
            {
                foreach (var kvp in newData)
                {
                    if (kvp.Key > 500)
                    {
                        AddFdaDisplayTotals(kvp.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Keyed by id modulo 1000, so 2061 and 61 share an entry. An existing key, even one set to
        /// false, is left untouched.
        /// </summary>
        public void AddFdaDisplayTotals(int key)
        {
            int tableKey = key % 1000;
            if (!_fdaDisplayTotals.ContainsKey(tableKey))
            {
                _fdaDisplayTotals[tableKey] = true;
            }
        }

        private void RemoveFdaDisplayTotals(int key)
        {
            int tableKey = key % 1000;
            if (_fdaDisplayTotals.ContainsKey(tableKey))
            {
                _fdaDisplayTotals.Remove(tableKey);
            }
        }

        public IObservable<CatalogUpdate> CatalogUpdated => _catalogUpdated.AsObservable();

        /// <summary>
        /// Returns null when the definition cannot be loaded as a UserInput object.
        /// </summary>
        public TableDefinitionModel OpenDefinition(int rpid)
        {
            var item = new UserInputDefinitionVM(this, DataObjectType.UserInput);
            if (!item.LoadExisting(rpid, DataObjectType.UserInput))
            {
                return null;
            }

            return item;
        }

        /// <summary>
        /// The engine definition is changed in place: shape first, then display totals. Because of
        /// that order, a triangle overridden to Node also picks up its display-total flag.
        /// </summary>
        public TableDefinition GetTableDefinition(int rpid)
        {
            var td = XEngine.GetTableDefinition(rpid);
            if (td == null)
            {
                return td;
            }
            // Overrides apply only to UserInput tables that the engine reports as Array or
            // RowRange. Those are the shapes CreateNewArray stores for Node and Scalar requests.
            if (MaybeSpecialTriangle(td))
            {
                // It looks like a triangle table of FDA kind, but has the extended shape override?
                if (_extendedShapes.TryGetValue(rpid % 1000, out var shapeOverride))
                {
                    td.Shape = shapeOverride;
                }
            }

            // A key that is absent leaves FdaDisplayTotals as the engine returned it.
            if (td.Shape == ValueShape.Node)
            {
                if(_fdaDisplayTotals.TryGetValue(rpid % 1000, out var displayTotalsOverride))
                {
                    td.FdaDisplayTotals = displayTotalsOverride;
                }
            }
            return td;
        }

        public void MoveIdToSubGroup(int tableId, int folderId)
        {
            XEngine.MoveIdToSubGroup(tableId, folderId);
        }

        private bool MaybeSpecialTriangle(TableDefinition td)
        {
            return MaybeSpecialTriangle(td.TableType, td.Shape);
        }

        private bool MaybeSpecialTriangle(DataObjectType tableType, ValueShape shape)
        {
            // Original FDA triangles can have extended (custom) shapes, too

            return tableType == DataObjectType.UserInput
                   && (shape == ValueShape.Array || shape == ValueShape.RowRange);
        }

        public MethodDefinition GetMethodDefinition(int rpid)
        {
            return XEngine.GetMethodDefinition(rpid);
        }

        /// <summary>
        /// The engine has no Scalar or Node input shape. The requested shape is recorded as an
        /// override, and the engine gets Column for Scalar or RowRange for Node. Here the override
        /// is keyed by id modulo 1000.
        /// </summary>
        public CatalogItem CreateNewArray(int id, string name, string shortName, ValueShape shape, DisplayType dispType, short decimals, IList<FormulaToken> formula, bool isResizable, Boolean fdaDisplayTotals = false)
        {
            if (shape == ValueShape.Scalar)
            {
                // Remember that it is not a proper array in the model, to be corrected in GetTableDefinitions
                _extendedShapes[id % 1000] = ValueShape.Scalar;
                shape = ValueShape.Column;
            }
            else if (shape == ValueShape.Node)
            {
                // Remember that it is not a proper array in the model, to be corrected in GetTableDefinitions
                _extendedShapes[id % 1000] = ValueShape.Node;
                // Display totals are recorded only for Node tables; for other shapes the flag
                // argument is ignored.
                if (fdaDisplayTotals)
                    AddFdaDisplayTotals(id);
                else
                    RemoveFdaDisplayTotals(id);
                shape = ValueShape.RowRange;
            }

            var ci = XEngine.AddNewInput(id, name, shortName, shape, dispType, decimals, formula, isResizable);

            NotifyTableDefinitionCreated(ci.CatalogRef);
            return ci;
        }

        /// <summary>
        /// Returns false for any key with no entry.
        /// </summary>
        public Boolean FdaDisplayTotals(int key)
        {
            int tableKey = key % 1000;
            return (_fdaDisplayTotals.ContainsKey(tableKey) && _fdaDisplayTotals[tableKey]);
        }

        /// <summary>
        /// Only the override map changes; the engine and listeners are not touched, and name and
        /// shortName are not used.
        /// </summary>
        public void ConvertToFormulaDrivenAssumptionUdo(int id, string name, string shortName)
        {
            // Remember that it is not a proper row driven in the model, to be corrected in GetTableDefinitions
            _extendedShapes[id % 1000] = ValueShape.Node;
        }

        public bool IsFormulaValid(int? id, IList<FormulaToken> formula)
        {
            return XEngine.IsFormulaValid(id, formula);
        }

        public int GetNextIndex(DataObjectType objType, int start)
        {
            return XEngine.GetNextIndex(objType, start);
        }

        public int? GetObjectId(string name)
        {
            return XEngine.GetCatalog().FindByName(name)?.Id;
        }
        /// <summary>
        /// Passes the live override maps, not copies, to the preview manager.
        /// </summary>
        public IObjectDefinitionManager CreatePreviewObjectManager(bool resetUserDefined = false)
        {
            return XEngine.CreatePreviewObjectManager(resetUserDefined, _extendedShapes, _fdaDisplayTotals);
        }

        /// <summary>
        /// Retrieves the root of the common object tree.  This object graph typically will not
        /// be held in memory for extended periods of time.  Users of the vault object tree(s)
        /// should cache the information they need in the interim that they need the tree to
        /// remain valid.
        /// </summary>
        /// <returns>The root of the current object graph</returns>
        public CatalogItem GetCatalogRoot()
        {
            return XEngine.GetCatalog();
        }

        public CatalogItem GetCatalogEntry(int id, DataObjectType tableType)
        {
            return XEngine.GetCatalogEntry(id, tableType);
        }

        public ValueShape GetFormulaShape(IList<FormulaToken> formula, bool requestRow)
        {
            return XEngine.GetFormulaShape(formula, requestRow);
        }

        /// <summary>
        /// The entry is read before deletion because it cannot be looked up afterwards. A zero
        /// return code means success; any other code reports false and sends no notification.
        /// </summary>
        public bool DeleteObject(int id, IDictionary<int, IList<string>> dependenciesFoundInAriusIds)
        {
            var entry = XEngine.GetCatalogEntry(id, DataObjectType.Unknown);
            var rc = XEngine.DeleteObject(id, dependenciesFoundInAriusIds);
            if (rc == 0)
            {
                // Overrides are dropped only for UserInput tables, keyed by id modulo 1000.
                if (entry.DataObjectType == DataObjectType.UserInput)
                {
                    var objectId = entry.Id % 1000;
                    // In case it was one of the few system tables with extended shapes
                    _extendedShapes.Remove(objectId);
                    _fdaDisplayTotals.Remove(objectId);
                }

                _catalogUpdated.OnNext(new CatalogUpdate(entry.CatalogRef, CatalogUpdateType.Deleted, ExhibitType.Undefined));
                return true;
            }
            return false;
        }

        public ObjectDescription FindExisting(string name, DataObjectType objType)
        {
            return XEngine.FindExisting(name, objType);
        }


        /**
         * \fn ObjectDescription FindExistingDuplicateUdoNameInSystemTables(string name, DataObjectType objType)
         * \brief Search for existing duplicate Udos by name in System Tables.
		 * \param name Name to search for.
         * \param objType The Udo Type to add.
         * \returns The first description found (if any - may be null).
         */
        public ObjectDescription FindExistingDuplicateUdoNameInSystemTables(string name, DataObjectType objType)
        {
            return XEngine.FindExistingDuplicateUdoNameInSystemTables(name, objType);
        }

        /// <summary>
        /// The display-total flag is updated before the engine call, so it changes even if the
        /// engine update throws.
        /// </summary>
        public void UpdateDefinition(int id, string name, string shortName, DisplayType displayType, bool displayDecimals, IList<FormulaToken> formula, Boolean fdaDisplayTotals = false)
        {
            var tableKey = id % 1000;
            if (!fdaDisplayTotals)
                _fdaDisplayTotals.Remove(tableKey);
            else
                AddFdaDisplayTotals(id);
            XEngine.UpdateDefinition(id, name, shortName, displayType, displayDecimals, formula);
            NotifyTableDefinitionUpdated(id, DataObjectType.UserInput, name, shortName);
        }

        public CatalogItem CreateNewExhibit(int id, string name, string shortName, DisplayType displayType,
                                                       short decimals, bool hasSdf, IList<FormulaToken> formula, ExhibitType exhibitType)
        {
            var ci = XEngine.AddNewExhibit(id, name, shortName, displayType, decimals, hasSdf, formula, exhibitType);
            NotifyTableDefinitionCreated(ci.CatalogRef, exhibitType);
            return ci;
        }

        public void UpdateExhibit(int id, string name, string shortName, DisplayType displayType, short decimals,
                                             bool hasSdf, IList<FormulaToken> formula, ExhibitType exhibitType)
        {
            XEngine.UpdateExhibit(id, name, shortName, displayType, decimals, hasSdf, formula, exhibitType);
            NotifyTableDefinitionUpdated(id, DataObjectType.Documentation, name, shortName, exhibitType: exhibitType);
        }

        public CatalogItem CreateNewMethod(MethodDefinition methodDef)
        {
            var ci = XEngine.AddNewMethod(methodDef);
            NotifyTableDefinitionCreated(ci.CatalogRef);
            return ci;
        }

        public void UpdateMethod(MethodDefinition methodDef)
        {
            XEngine.UpdateMethod(methodDef);
            // Listeners are notified only when the method has an Id. Methods with an UltimateIndex
            // are reported as UsrIndex, the rest as PlainMethod.
            if (methodDef.Id.HasValue)
            {
                NotifyTableDefinitionUpdated(methodDef.Id.Value, methodDef.UltimateIndex != null ? DataObjectType.UsrIndex : DataObjectType.PlainMethod,
                                            methodDef.Name, methodDef.ShortName);
            }
        }

        public IDictionary<int, string> ValidateFormulas(MethodDefinition methodDef)
        {
            return XEngine.ValidateFormulas(methodDef);
        }

        public CatalogItem LookupTable(FormulaToken ft)
        {
            return ft.RefId != null ? XEngine.GetSourceTable(ft.RefId.Value) : null;
        }

        public virtual void NotifyNavigationChanged()
        {
            navSourceChanged?.Publish(this);
        }

        //  Internal routines

        private void NotifyTableDefinitionUpdated(int id, DataObjectType tableType, string name, string shortName,
                                                  ExhibitType exhibitType = ExhibitType.Undefined)
        {
            _catalogUpdated.OnNext(new CatalogUpdate(new CatalogItemReference(id, name, shortName, tableType), CatalogUpdateType.Modified, exhibitType));
            tableUpdated?.Publish(new UserDefinedObjectUpdatedEventArgs { Id = id, Name = name, ShortName = shortName, ObjectType = tableType });
        }

        private void NotifyTableDefinitionCreated(CatalogItemReference tableRef, ExhibitType exhibitType = ExhibitType.Undefined)
        {
            _catalogUpdated.OnNext(new CatalogUpdate(tableRef, CatalogUpdateType.Added, exhibitType));
            tableCreated?.Publish(new UserDefinedObjectCreatedEventArgs { Id = tableRef.RPID, Name = tableRef.Name, ShortName = tableRef.ShortName, ObjectType = tableRef.ObjectType });
        }

        public bool IsSummaryReport(CatalogItem ci)
        {
            return XEngine.IsSummaryReport(ci);
        }

        public CatalogItem GetParentTable(CatalogItem ci)
        {
            return XEngine.GetParentTable(ci);
        }

        /// <summary>
        /// Returns a list of available tables that a user can select to specify a floor
        /// for a particular method
        /// </summary>
        /// <returns></returns>
        public IList<CatalogItem> GetAvailableFloorTables()
        {
            var tables = new List<CatalogItem>();
            var ns = new FormulaNamespace(GetCatalogRoot());       //build the namespace
            tables.AddRange(ns.LoadDataObjects(DataObjectCategory.Tabular).Select(i => i.Item1).Where(IsAvailableFloorTable));

            return tables;
        }

        /// <summary>
        /// Returns a list of all the udos with rest from fda
        /// </summary>
        /// <returns></returns>
        public IList<int> GetFdaRpids()
        {
            return _extendedShapes.Where(v => v.Value == ValueShape.Node).Select(v => v.Key).ToList();
        }

        /// <summary>
        /// A table is offered as a floor only when its shape after overrides is still a triangle
        /// (Array or RowRange). Node or Scalar overrides therefore exclude it.
        /// </summary>
        private bool IsAvailableFloorTable(CatalogItem ci)
        {
            // Table number 32 in any block of 1000 is excluded.
            if (ci.Id % 1000 == 32) //don't allow the cohort to be a floor
                return false;

            var item = GetTableDefinition(ci.Id); //do the following only if the tables are triangles
            return item?.Shape == ValueShape.Array || item?.Shape == ValueShape.RowRange;
        }
    }
}
