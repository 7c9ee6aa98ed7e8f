/*
 * Builds a MethodTemplate from a dynamic method definition by filling in its common fields, its
 * method type, a column template for each column and an optional folder id, and it records which
 * column matches the definition's ultimate name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public partial class TemplateProcessor : ITemplateProcessor
    {
        #region Private Methods
        private MethodTemplate CreateMethodTemplate(dynamic methodDef)
        {
            MethodTemplate methodTemplate = CreateTemplate<MethodTemplate>(methodDef);

            methodTemplate.MethodType = GetMethodType(methodDef.type);

            List<ColumnTemplate> columnTemplates = new List<ColumnTemplate>();
            // The index defaults to 0, so the first column stands as the ultimate when no column
            // name matches.
            methodTemplate.UltimateIndex = 0;
            dynamic ultimateSelection = methodDef.ultimate == null ? null : methodDef.ultimate.ToString();

            foreach (dynamic column in EnumerateDynamic<object>(methodDef.columns))
            {
                ColumnTemplate columnTemplate = CreateColumnTemplate(column);

                // Local ids count up from 900000001 in column order, so the third column gets
                // 900000003.
                columnTemplate.LocalId = columnTemplates.Count + 900000001;

                columnTemplates.Add(columnTemplate);

                if (String.Equals(ultimateSelection, columnTemplate.Name, StringComparison.OrdinalIgnoreCase))
                {
                    methodTemplate.UltimateIndex = columnTemplates.Count - 1;
                    // Clearing the selection stops a later column with the same name from moving
                    // the index.
                    ultimateSelection = null;
                }
            }
            methodTemplate.Columns = columnTemplates;

            // FolderId is set only when the definition has a folderId property.
            if (HasProperty(methodDef, "folderId"))
            {
                methodTemplate.FolderId = (int?)methodDef.folderId.ToObject<int>();
            }

            return methodTemplate;
        }
        #endregion Private Methods
    }
}
