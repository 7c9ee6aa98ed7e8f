/*
 * Builds a sorted list of catalog tables for a project dialog and exposes it by enumerating this
 * view model. Initialize walks the project's catalog tree from its root by fixed child names. It
 * gathers input triangles, filtered method data, user-defined items and a DisplayId range of
 * current ultimates, then sorts them by name. The list is replaced on each Initialize call, so
 * enumeration reflects the latest one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.Interface;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.ViewModel.Utility
{
    /// <summary>
    /// Viewmodel for retrieving input tables.
    /// </summary>
    public class InputTableVM : ProjectDialogViewModel, IEnumerable<TableRef>
    {
        #region Fields

        private List<TableRef> _list = new List<TableRef>();

        #endregion

        #region Constructor

        public InputTableVM()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Provides initialization before view is shown.
        /// </summary>
        protected override void Initialize()
        {
            // Without a project the list stays empty, so enumerating this view model yields
            // nothing until a project is set.
            ProjectViewModel project = ProjectVM;
            if (project == null)
                return;

            IObjectDefinitionManager odm = project.ObjectDefinitionManager;

            CatalogItem root = odm.GetCatalogRoot();
            // Each Single lookup throws if the named child is missing or repeated, so the catalog
            // must hold exactly one child with each name.
            CatalogItem inputData = root.Children.Single(c => c.Name == "Triangles");
            CatalogItem results = root.Children.Single(c => c.Name == "Selected Ultimates");
            CatalogItem inputTriangles = inputData.Children.Single(c => c.Name == "Input Triangles");
            CatalogItem currentUltimates = results.Children.Single(c => c.Name == "Current Ultimates");

            // Union drops items that CatalogItem's equality treats as duplicates across the four
            // sources, and OrderBy then sorts the merged set by Name. Current ultimates are kept
            // only when DisplayId lies in 23 to 29 inclusive.
            IOrderedEnumerable<CatalogItem> source = inputTriangles.Children
                .Union(GetAssumptions(inputData, odm))
                .Union(GetUserDefined(inputData, odm))
                .Union(currentUltimates.Children.Where(c => c.DisplayId >= 23 && c.DisplayId <= 29))
                .OrderBy(c => c.Name);

            _list = new List<TableRef>();
            // The null entry is added before the sorted items, so it is always first, and a
            // catalog with no matches still yields a one-entry list.
            _list.Add(new TableRef(null));
            foreach (CatalogItem item in source)
                _list.Add(new TableRef(item));
        }

        /// <summary>
        /// Returns an enumerator to iterate input tables .
        /// </summary>
        public IEnumerator<TableRef> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        private IEnumerable<CatalogItem> GetAssumptions(CatalogItem triangles, IObjectDefinitionManager odm)
        {
            int[] excludedAssumptions = new int[] { 125, 145, 150, 467, 468, 476, 477, 478, 801, 802 };
            CatalogItem methodData = triangles.Children.Single(c => c.Name == "Method Data");
            // Only children and grandchildren of Method Data are gathered; deeper levels are not
            // searched.
            var subMethodData = methodData.Children.SelectMany(ci => ci.Children);
            return methodData.Children.Union(subMethodData)
                .Where(ci => IsValidTableInput(odm, ci.Id)
                    && ci.DataObjectType != TreeNodeObjectType.Ranked
                    && !excludedAssumptions.Contains(ci.DisplayId));
        }

        private IEnumerable<CatalogItem> GetUserDefined(CatalogItem triangles, IObjectDefinitionManager odm)
        {
            CatalogItem userDefined = triangles.Children.Single(c => c.Name == "User Defined");
            // Unlike the assumptions, these items have no DisplayId exclusion list.
            return userDefined.Children.Where(ci => IsValidTableInput(odm, ci.Id) && (ci.DataObjectType != TreeNodeObjectType.Ranked));
        }

        /// <summary>
        /// Returns true only when a definition exists, its shape is not Vector, and
        /// FormulaHelper.IsEmpty accepts its formula.
        /// </summary>
        private bool IsValidTableInput(IObjectDefinitionManager odm, int id)
        {
            TableDefinition def = odm.GetTableDefinition(id);
            if (def == null)
                return false;

            if (def.Shape == ValueShape.Vector)
                return false;

            return FormulaHelper.IsEmpty(def.Formula);
        }

        #endregion
    }
}
