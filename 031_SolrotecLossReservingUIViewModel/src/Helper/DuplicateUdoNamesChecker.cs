/*
 * Checks the user-defined objects under a catalog root for names that clash with existing tables.
 * It returns one error per clashing object, and each error holds warning-level details. Items are
 * chosen by type and by the remainder of their Id modulo 1000. Each item's long name, and its
 * short name when present, is then looked up through the object definition manager. Table items
 * with no clash found there are also compared with a fixed list of built-in table names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Templates;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.Helper
{
    public class DuplicateUdoNamesChecker : IDuplicateUdoNameChecker
    {
        private readonly IObjectDefinitionManager _objectDefinitionManager;
        private readonly CatalogItem _rootCalalogItem;

        public DuplicateUdoNamesChecker(IObjectDefinitionManager objectDefinitionManager, CatalogItem rootCalalogItem)
        {
            _objectDefinitionManager = objectDefinitionManager;
            _rootCalalogItem = rootCalalogItem;
        }

        /// <summary>
        /// Looks up an existing object of the given type with this name in the system tables; the
        /// callers treat null as "no match".
        /// </summary>
        protected ObjectDescription GetExisting(string name, DataObjectType dataType)
        {
            return _objectDefinitionManager.FindExistingDuplicateUdoNameInSystemTables(name, dataType);
        }

        /// <summary>
        /// Returns an empty list, never null, when nothing clashes.
        /// </summary>
        public IList<TableError> CheckIfProjectUdoNamesAreValid()
        {
            // Built-in names are checked only for Table items, and only when the manager reports
            // no clash with a different ID; the number in each pair is the ID reported in the
            // warning.
            var systemUdos = new[]
            {
                new Tuple<int,string>(23, "Ultimate ALAE"),
                new Tuple<int,string>(24, "Ultimate Claims"),
                new Tuple<int,string>(25, "Ultimate Loss"),
                new Tuple<int,string>(26, "Ultimate Premiums"),
                new Tuple<int,string>(27, "Ultimate Salvage & Subrogation"),

                new Tuple<int,string>(33, "Historical Ultimate ALAE"),
                new Tuple<int,string>(34, "Historical Ultimate Claims"),
                new Tuple<int,string>(35, "Historical Ultimate Loss"),
                new Tuple<int,string>(36, "Historical Ultimate Premiums"),
                new Tuple<int,string>(37, "Historical Ultimate Salvage & Subrogation"),
            };

            var tableErrors = new List<TableError>();
            ObjectDescription objectDescription = null;

            // An item counts as user-defined here when Id % 1000 exceeds 500: Id 2507 gives 507
            // and is kept, while Id 2023 gives 23 and is skipped. The catalog is walked once per
            // type.
            var userDefinedTriangles = _rootCalalogItem
                .TraverseLeafs()
                .Where(a => a.DataObjectType == DataObjectType.Triangle && a.Id % 1000 > 500)
                .ToList();

            var userDefinedTables = _rootCalalogItem
                .TraverseLeafs()
                .Where(a => a.DataObjectType == DataObjectType.Table && a.Id % 1000 > 500)
                .ToList();

            var userDefinedLines = _rootCalalogItem
                .TraverseLeafs()
                .Where(a => a.DataObjectType == DataObjectType.Line && a.Id % 1000 > 500)
                .ToList();

            var userDefinedCurves = _rootCalalogItem
                .TraverseLeafs()
                .Where(a => a.DataObjectType == DataObjectType.Curve && a.Id % 1000 > 500)
                .ToList();

            var userDefinedReports = _rootCalalogItem
                .TraverseLeafs()
                .Where(a => a.DataObjectType == DataObjectType.Report && a.Id % 1000 > 500)
                .ToList();


            // All five lists are appended to the triangle list, so the loop below checks them in
            // the order triangles, tables, lines, curves, reports.
            userDefinedTriangles.AddRange(userDefinedTables);
            userDefinedTriangles.AddRange(userDefinedLines);
            userDefinedTriangles.AddRange(userDefinedCurves);
            userDefinedTriangles.AddRange(userDefinedReports);

            foreach (var udo in userDefinedTriangles)
            {
                // A further filter through XEngine.IsUserDefined; items it rejects produce no
                // details.
                if (XEngine.IsUserDefined(udo.Id))
                {
                    List<TableErrorDetail> tableErrorDetails = new List<TableErrorDetail>();
                    objectDescription = GetExisting(udo.LongName, udo.DataObjectType);
                    // A match whose Id % 1000 equals the item's own is taken to be the item
                    // itself, not a clash: item 1507 matching an object with Id 3507 gives 507 on
                    // both sides.
                    if (objectDescription != null && objectDescription.Id % 1000 != udo.Id % 1000)
                    {
                        tableErrorDetails.Add(new TableErrorDetail()
                        {
                            Message = string.Format("Name conflicts with table ID: {0}", objectDescription.Id %1000),
                            Severity = TableErrorSeverity.Warning
                        });
                    }
                    else if (udo.DataObjectType == DataObjectType.Table)
                    {
                        // Reached when the manager found no match, or only the item itself. The
                        // comparison is exact and case-sensitive, so a table long-named "Ultimate
                        // Loss" gets the warning with ID 25.
                        var systemUdo = systemUdos.FirstOrDefault(rn => rn.Item2 == udo.LongName);
                        if (systemUdo != null)
                        {
                            tableErrorDetails.Add(new TableErrorDetail()
                            {
                                Message = string.Format("Name conflicts with table ID: {0}", systemUdo.Item1),
                                Severity = TableErrorSeverity.Warning
                            });
                        }
                    }
                    // The short name is checked the same way, but only when it is non-blank. A
                    // manager clash uses the "Short Name" message, while a built-in match reuses
                    // the "Name" message.
                    if (!string.IsNullOrWhiteSpace(udo.Name))
                    {
                        objectDescription = GetExisting(udo.Name, udo.DataObjectType);
                        if (objectDescription != null && objectDescription.Id % 1000 != udo.Id % 1000)
                        {
                            tableErrorDetails.Add(new TableErrorDetail()
                            {
                                Message = string.Format("Short Name conflicts with table ID: {0}", objectDescription.Id % 1000),
                                Severity = TableErrorSeverity.Warning
                            });
                        }
                        else if (udo.DataObjectType == DataObjectType.Table)
                        {
                            var systemUdo = systemUdos.FirstOrDefault(rn => rn.Item2 == udo.Name);
                            if (systemUdo != null)
                            {
                                tableErrorDetails.Add(new TableErrorDetail()
                                {
                                    Message = string.Format("Name conflicts with table ID: {0}", systemUdo.Item1),
                                    Severity = TableErrorSeverity.Warning
                                });
                            }
                        }
                    }

                    // Details from both names are gathered into a single error per item, so an
                    // item that clashes on both names gets one entry with two details.
                    if (tableErrorDetails.Count > 0)
                    {
                        tableErrors.Add(new TableError()
                        {
                            Details = tableErrorDetails,
                            Original = udo,
                        });
                    }
                }
            }

            return tableErrors;
        }

    }
}
