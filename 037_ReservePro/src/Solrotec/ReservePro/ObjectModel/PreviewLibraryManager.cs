using System;
using System.Collections.Generic;

using I8 = System.Int64;

using Belnevan.Client.Common.Interfaces;
using Solrotec.ReservePro.Services;
using Prirebex.Model.Interface;
using Prirebex.Model;
using Prirebex.Model.ReservePro;
using Belnevan.Client.Common;

namespace Solrotec.ReservePro.ObjectModel
{
    class PreviewLibraryManager : IObjectDefinitionManager, IDisposable
    {
        /// <summary>
        /// Per-object settings are keyed by id modulo 1000, so 2015 and 15 share one entry.
        /// </summary>
        private const Int32 OBJECT_NUMBER_SCALE = 1000;

        private Project previewProject;
        private IDictionary<int, ValueShape> extendedShapes;
        private IDictionary<int, Boolean> fdaDisplayTotals;
        private Boolean m_resetUserDefined;
        internal PreviewLibraryManager(IDictionary<int, ValueShape> extendedShapes, IDictionary<int, Boolean> fdaDisplayTotals)
        {
            // Copies the dictionaries passed in, so later edits never reach the caller's maps;
            // null inputs start empty.
            this.extendedShapes = extendedShapes == null ? new Dictionary<int, ValueShape>() : new Dictionary<Int32, ValueShape>(extendedShapes);
            this.fdaDisplayTotals = fdaDisplayTotals == null ? new Dictionary<Int32, Boolean>() : new Dictionary<Int32, Boolean>(fdaDisplayTotals);
            // Each manager owns its own scratch project; it is disposed with the manager.
            this.previewProject = Project.Create(10, 12, 2000, 12, 10, 12, 12, 12);
        }

        private void ClosePreviewProject()
        {
            Project project = this.previewProject;
            if (project != null)
            {
                ((IDisposable)project).Dispose();
            }
        }

        public virtual CatalogItem CreateNewArray(Int32 id, String name, String shortName, ValueShape shape, DisplayType dispType, short decimals, IList<FormulaToken> formula, bool isResizable, Boolean fdaDisplayTotals)
        {
            Belnevan.Client.Common.CatalogItem ci = this.previewProject.AddNewInput(id, name, shortName, shape, dispType, decimals, formula, isResizable);
            // Only shapes from ShapeEst upward are recorded, together with their display-total
            // flag.
            if (ci != null && shape >= ValueShape.ShapeEst)
            {
                this.extendedShapes[ci.Id % OBJECT_NUMBER_SCALE] = shape;

                if (fdaDisplayTotals)
                {
                    this.fdaDisplayTotals[ci.Id % OBJECT_NUMBER_SCALE] = true;
                }
                else
                {
                    this.fdaDisplayTotals.Remove(ci.Id % OBJECT_NUMBER_SCALE);
                }
            }
            return ci;
        }

        public virtual int GetNextIndex(DataObjectType objType, int start)
        {
            return this.previewProject.GetNextIndex(objType, start);
        }

        public virtual CatalogItem GetCatalogRoot()
        {
            return this.previewProject.GetCatalogRoot();
        }

        public virtual CatalogItem GetCatalogEntry(Int32 id, DataObjectType tableType)
        {
            return this.previewProject.GetCatalogEntry(id, tableType);
        }

        public virtual ObjectDescription FindExisting(String name, DataObjectType objType)
        {
            return this.previewProject.FindExisting(name, objType);
        }

        public virtual ObjectDescription FindExistingDuplicateUdoNameInSystemTables(String name, DataObjectType objType)
        {
            return this.previewProject.FindExistingDuplicateUdoNameInSystemTables(name, objType);
        }

        public virtual void ConvertToFormulaDrivenAssumptionUdo(Int32 id, String name, String shortName)
        {
            // No action needed.
        }

        public virtual void UpdateDefinition(Int32 id, String name, String shortName, DisplayType displayType, Boolean displayDecimals, IList<FormulaToken> formula, Boolean fdaDisplayTotals)
        {
            // A false flag removes the entry rather than storing false.
            if (!fdaDisplayTotals)
            {
                this.fdaDisplayTotals.Remove(id % OBJECT_NUMBER_SCALE);
            }
            else
            {
                this.AddFdaDisplayTotals(id);
            }
            this.previewProject.UpdateDefinition(id, name, shortName, displayType, displayDecimals, formula);
        }

        public virtual CatalogItem CreateNewExhibit(Int32 id, String name, String shortName, DisplayType displayType, short decimals, Boolean hasSdf, IList<FormulaToken> formula, ExhibitType exhibitType)
        {
            return this.previewProject.AddNewExhibit(
              id, name, shortName, displayType, decimals, hasSdf, formula, exhibitType);
        }

        public virtual void UpdateExhibit(Int32 id, String name, String shortName, DisplayType displayType, short decimals, Boolean hasSdf, IList<FormulaToken> formula, ExhibitType exhibitType)
        {
            this.previewProject.UpdateExhibit(id, name, shortName, displayType, decimals, hasSdf, formula, exhibitType);
        }

        public virtual void UpdateExhibit(Int32 id, String name, String shortName, DisplayType displayType, short decimals, Boolean hasSdf, IList<FormulaToken> formula)
        {
            this.previewProject.UpdateExhibit(id, name, shortName, displayType, decimals, hasSdf, formula);
        }

        public virtual CatalogItem CreateNewMethod(MethodDefinition methodDef)
        {
            return this.previewProject.AddNewMethod(methodDef);
        }

        public virtual void UpdateMethod(MethodDefinition methodDef)
        {
            this.previewProject.UpdateMethod(methodDef);
        }

        public virtual Boolean IsFormulaValid(Int32? id, IList<FormulaToken> formula)
        {
            return this.previewProject.IsFormulaValid(id, formula);
        }

        public virtual IDictionary<int, String> ValidateFormulas(MethodDefinition methodDef)
        {
            return this.previewProject.ValidateFormulas(methodDef);
        }

        public virtual CatalogItem LookupTable(FormulaToken ft)
        {
            if (ft != null && ft.RefId != null)
            {
                return this.previewProject.GetSourceTable(ft.RefId.Value);
            }
            return null;
        }

        public virtual Boolean DeleteObject(Int32 id, IDictionary<Int32, IList<String>> dependenciesFoundInAriusIds)
        {
            // The definition is read before the delete because it cannot be looked up afterwards;
            // it is not null-checked, so an unknown id throws here.
            TableDefinition tableDef = this.GetTableDefinition(id);
            byte fSucceeded = (byte)(this.previewProject.DeleteObject(id) == 0 ? 1 : 0);
            if (fSucceeded != 0 && tableDef.TableType == DataObjectType.UserDefinedObject)
            {
                this.extendedShapes.Remove(id % OBJECT_NUMBER_SCALE);
            }
            return fSucceeded != 0;
        }

        public virtual void NotifyNavigationChanged()
        {
            // Nothing to do here at the moment
        }

        public virtual ValueShape GetFormulaShape(IList<FormulaToken> formula, Boolean requestRow)
        {
            return this.previewProject.GetFormulaShape(formula, requestRow);
        }

        public virtual IObjectDefinitionManager CreatePreviewObjectManager(Boolean resetUserDefined)
        {
            // Resetting builds a manager with no stored shapes or display totals; otherwise the
            // current project and maps are passed on.
            if (resetUserDefined)
            {
                // Clear user-defined series.
                return XEngine.CreatePreviewObjectManager(true, null, null);
            }
            return XEngine.CreatePreviewObjectManager(this.previewProject, this.extendedShapes, this.fdaDisplayTotals);
        }

        public virtual void NotifyTableRenamed(CatalogItem ci, string shortName, string name)
        {
        }

        public virtual TableDefinition GetTableDefinition(Int32 id)
        {
            TableDefinition tableDef = this.previewProject.GetTableDefinition(id);
            if (tableDef == null)
            {
                return tableDef;
            }

            // Stored shapes and display-total flags override what the project reports, and only
            // for user-defined objects.
            if (tableDef.TableType == DataObjectType.UserDefinedObject)
            {
                Int32 udoId = id % OBJECT_NUMBER_SCALE;
                ValueShape storedShape;
                if (this.extendedShapes.TryGetValue(udoId, out storedShape))
                {
                    tableDef.Shape = storedShape;
                }
                Boolean displayTotals = false;
                if (this.fdaDisplayTotals.TryGetValue(udoId, out displayTotals))
                {
                    tableDef.FdaDisplayTotals = displayTotals;
                }
            }
            return tableDef;
        }

        public virtual MethodDefinition GetMethodDefinition(Int32 id)
        {
            return this.previewProject.GetMethodDefinition(id);
        }

        public virtual Boolean IsSummaryReport(CatalogItem ci)
        {
            return this.previewProject.IsSummaryReport(ci.Id);
        }

        public virtual CatalogItem GetParentTable(CatalogItem ci)
        {
            return this.previewProject.GetParentTable(ci);
        }

        public virtual void MoveIdToSubGroup(Int32 tableId, Int32 folderId)
        {
            this.previewProject.MoveIdToSubGroup(tableId, folderId);
        }

        public virtual void AddFdaDisplayTotals(Int32 id)
        {
            this.fdaDisplayTotals[id % OBJECT_NUMBER_SCALE] = true;
        }

        public virtual Boolean FdaDisplayTotals(Int32 id)
        {
            Int32 index = id % OBJECT_NUMBER_SCALE;
            // Ids with no entry report false.
            return fdaDisplayTotals.ContainsKey(index) ? fdaDisplayTotals[index] : false;
        }

        public virtual IList<Belnevan.Client.Common.CatalogItem> GetAvailableFloorTables()
        {
            // no-op
            return null;
        }

        public virtual IList<int> GetFdaRpids()
        {
            // no-op
            return null;
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClosePreviewProject();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
