/*
 * Contract for defining objects in the catalog: arrays, exhibits and methods can be created or
 * updated with their names, display settings and formula token lists, then validated, looked up,
 * moved to a subgroup and deleted. Lookups reach catalog entries by id, name and object type, and
 * table or method definitions by rpid. CreatePreviewObjectManager hands back another manager with
 * the same contract, optionally with user-defined items reset, and NotifyNavigationChanged lets
 * callers announce catalog changes.
 */
using System.Collections.Generic;

using Prirebex.Model;
using Prirebex.Model.Interface;

using Solrotec.ReservePro.ObjectModel;

namespace Belnevan.Client.Common.Interfaces
{
    public interface IObjectDefinitionManager
    {
        CatalogItem CreateNewArray(int id, string name, string shortName, ValueShape shape, DisplayType dispType, short decimals, IList<FormulaToken> formula, bool isResizable, bool fdaDisplayTotals);
        int GetNextIndex(DataObjectType objType, int start);

        CatalogItem GetCatalogRoot();
        /// <summary>
        /// tableType defaults to None, so callers may look up an entry by id alone.
        /// </summary>
        CatalogItem GetCatalogEntry(int id, DataObjectType tableType = DataObjectType.None);

        ObjectDescription FindExisting(string name, DataObjectType objType);
        ObjectDescription FindExistingDuplicateUdoNameInSystemTables(string name, DataObjectType objType);

        void ConvertToFormulaDrivenAssumptionUdo(int id, string name, string shortName);
        void UpdateDefinition(int id, string name, string shortName, DisplayType displayType, bool displayDecimals, IList<FormulaToken> formula, bool fdaDisplayTotals);

        CatalogItem CreateNewExhibit(int id, string name, string shortName, DisplayType displayType, short decimals, bool hasSdf, IList<FormulaToken> formula, ExhibitType exhibitType);
        void UpdateExhibit(int id, string name, string shortName, DisplayType displayType, short decimals, bool hasSdf, IList<FormulaToken> formula, ExhibitType exhibitType);

        CatalogItem CreateNewMethod(MethodDefinition methodDef);
        void UpdateMethod(MethodDefinition methodDef);

        /// <summary>
        /// The id is nullable, so a formula can be checked for an object that has no id yet.
        /// </summary>
        bool IsFormulaValid(int? id, IList<FormulaToken> formula);
        IDictionary<int, string> ValidateFormulas(MethodDefinition methodDef);

        CatalogItem LookupTable(FormulaToken ft);

        bool DeleteObject(int id, IDictionary<int, IList<string>> dependenciesFoundInAriusIds);
        void NotifyNavigationChanged();
        void MoveIdToSubGroup(int id, int value);

        TableDefinition GetTableDefinition(int rpid);
        MethodDefinition GetMethodDefinition(int rpid);
        ValueShape GetFormulaShape(IList<FormulaToken> formula, bool requestRow);

        IObjectDefinitionManager CreatePreviewObjectManager(bool resetUserDefined = false);

        bool IsSummaryReport(CatalogItem ci);
        CatalogItem GetParentTable(CatalogItem ci);

        void AddFdaDisplayTotals(int key);
        bool FdaDisplayTotals(int id);

        IList<CatalogItem> GetAvailableFloorTables();
        IList<int> GetFdaRpids();
    }
}
