
/*
 * Reads loosely typed, dynamic JSON method definitions into report templates and turns their
 * optional fields into enum, flag and boolean values, falling back to a fixed default when a value
 * is null or not recognised. CreateReportTemplate builds the report and its columns and relies on
 * the converters below for the basis. The last two public methods hand the UDO library template to
 * BuildTemplate for export and to LoadTemplate for import.
 */
using ReportBasis = Belnevan.Client.Common.ReportBasis;
using MethodType = Belnevan.Client.Common.MethodType;
using StatisticsType = Belnevan.Client.Common.StatisticsType;
using TotalingType = Belnevan.Client.Common.TotalingType;
using System;
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public partial class TemplateProcessor : ITemplateProcessor
    {
        /// <summary>
        /// The base template comes from CreateTemplate, and the basis text is converted by
        /// GetReportBasis. Each entry in columns becomes a ColumnTemplate whose LocalId depends on
        /// its position in the list.
        /// </summary>
        private ReportTemplate CreateReportTemplate(dynamic methodDef)
        {
            ReportTemplate report = CreateTemplate<ReportTemplate>(methodDef);
            report.Basis = GetReportBasis(methodDef.basis);
            List<ColumnTemplate> list = new List<ColumnTemplate>();
            foreach (dynamic column in EnumerateDynamic<dynamic>(methodDef.columns))
            {
                ColumnTemplate columnTemplate = CreateColumnTemplate(column);
                // Ids count up from 900000001 in column order, so the third column gets 900000003;
                // reordering the columns changes their ids.
                columnTemplate.LocalId = list.Count + 900000001;
                list.Add(columnTemplate);
            }
            report.Columns = list;
            // folderId is optional; when it is absent, FolderId keeps whatever value
            // CreateTemplate left.
            if (HasProperty(methodDef, "folderId"))
            {
                report.FolderId = methodDef.folderId.ToObject<int>();
            }
            return report;
        }
        /// <summary>
        /// The name is matched case-insensitively, so "cl" and "CL" both parse. A null or
        /// unparseable value gives MethodType.Cl rather than an error.
        /// </summary>
        private MethodType GetMethodType(object type)
        {
            if (type == null || !Enum.TryParse<MethodType>(type.ToString(), true, out var parsed))
            {
                return MethodType.Cl;
            }
            return parsed;
        }
        /// <summary>
        /// A null or unrecognised basis gives ReportBasis.Missing, so callers can test for that
        /// instead of catching a failure.
        /// </summary>
        private ReportBasis GetReportBasis(object basis)
        {
            if (basis == null || !Enum.TryParse<ReportBasis>(basis.ToString(), true, out var parsed))
            {
                return ReportBasis.Missing;
            }
            return parsed;
        }
        /// <summary>
        /// The value is read as a comma-separated list of flag names, each trimmed and OR-ed into
        /// the result. Unrecognised items are skipped, so a list with one bad name still keeps the
        /// valid flags, and null gives None.
        /// </summary>
        private StatisticsType GetStatistics(object stats)
        {
            StatisticsType parsed = StatisticsType.None;
            if (stats != null)
            {
                foreach (string item in stats.ToString().Split(','))
                {
                    if (Enum.TryParse<StatisticsType>(item.Trim(), true, out var val))
                    {
                        parsed |= val;
                    }
                }
            }
            return parsed;
        }
        /// <summary>
        /// A null or unrecognised value gives TotalingType.None.
        /// </summary>
        private TotalingType GetTotalingType(object totals)
        {
            if (totals == null || !Enum.TryParse<TotalingType>(totals.ToString(), true, out var parsed))
            {
                return TotalingType.None;
            }
            return parsed;
        }
        /// <summary>
        /// Convert.ToBoolean throws on text such as "yes". The catch turns any conversion failure
        /// into defaultValue, and a null input gives the same result.
        /// </summary>
        private bool GetBoolean(object def, bool defaultValue)
        {
            try
            {
                if (def != null)
                {
                    return Convert.ToBoolean(def);
                }
                return defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }
        /// <summary>
        /// Only "currency" and "percent" are recognised, in any letter case. Any other value, or
        /// null, gives None.
        /// </summary>
        private Prirebex.Model.Interface.DisplayType GetDisplayType(object displayType)
        {
            if (displayType != null)
            {
                if (string.Equals("currency", displayType.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return Prirebex.Model.Interface.DisplayType.Currency;
                }
                if (string.Equals("percent", displayType.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return Prirebex.Model.Interface.DisplayType.Percent;
                }
            }
            return Prirebex.Model.Interface.DisplayType.None;
        }
        /// <summary>
        /// Names match case-insensitively, and "Average" maps to ExhibitType.LossRatio. Anything
        /// else gives Unknown.
        /// </summary>
        private Prirebex.Model.Interface.ExhibitType GetExhibitType(object exhibitType)
        {
            if (exhibitType != null)
            {
                if (string.Equals("Development", exhibitType.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return Prirebex.Model.Interface.ExhibitType.Development;
                }
                if (string.Equals("Ratio", exhibitType.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return Prirebex.Model.Interface.ExhibitType.Ratio;
                }
                if (string.Equals("Average", exhibitType.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return Prirebex.Model.Interface.ExhibitType.LossRatio;
                }
                if (string.Equals("Other", exhibitType.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return Prirebex.Model.Interface.ExhibitType.Other;
                }
            }
            return Prirebex.Model.Interface.ExhibitType.Unknown;
        }
        private Prirebex.Model.Interface.ValueShape GetShape(object arrayType)
        {
            if (arrayType != null)
            {
                // This switch is case-sensitive, unlike the other converters, so "Column" falls
                // through to Unknown.
                switch (arrayType.ToString())
                {
                    case "column":
                        return Prirebex.Model.Interface.ValueShape.Column;
                    case "row":
                        return Prirebex.Model.Interface.ValueShape.Row;
                    case "scalar":
                        return Prirebex.Model.Interface.ValueShape.Scalar;
                }
            }
            return Prirebex.Model.Interface.ValueShape.Unknown;
        }
        /// <summary>
        /// A null tablesToExport is passed through to EnumerateTables unchanged.
        /// </summary>
        public JObject GetUdoLibraryTemplate(IEnumerable<Belnevan.Client.Common.CatalogItem> tablesToExport = null)
        {
            return BuildTemplate(EnumerateTables(tablesToExport));
        }
        /// <summary>
        /// Returns the count produced by LoadTemplate for the given template.
        /// </summary>
        public int SetUdoLibraryTemplate(JObject template)
        {
            return LoadTemplate(template);
        }
    }
}
