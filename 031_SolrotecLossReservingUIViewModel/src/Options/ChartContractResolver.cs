/*
 * Customizes Json.NET contracts for chart settings. The interfaces IChartConfiguration and
 * IChartOptionsStore are mapped onto the concrete GraphOptions and ChartOptionsStore types, so
 * deserializing into either interface builds the class, and named members of those classes are
 * left out of serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Serialization;

namespace Solrotec.LossReserving.UI.ViewModel.Options
{
    internal class ChartContractResolver : DefaultContractResolver
    {
        protected override Newtonsoft.Json.Serialization.JsonContract CreateContract(Type objectType)
        {
            // CreateObjectContract asks GetSerializableMembers for GraphOptions' members, so the
            // ignore list below also applies to this contract; SelectedStyle is additionally
            // passed through IgnoreProperty.
            if (objectType == typeof(IChartConfiguration))
            {
                // Return a special contract for GraphOptions
                var contract = this.CreateObjectContract(typeof(GraphOptions));

                return contract.IgnoreProperty("SelectedStyle");
            }

            if (objectType == typeof(Interfaces.IChartOptionsStore))
            {
                return base.CreateContract(typeof(ChartOptionsStore));
            }

            return base.CreateContract(objectType);
        }

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> serializableProps = base.GetSerializableMembers(objectType);

            // Names are compared case-insensitively, so a member called palette would be dropped
            // as well as Palette.
            if (objectType == typeof(GraphOptions))
            {
                return serializableProps
                        .Where(m => !GraphOptionsIgnoredProperties.Contains(m.Name))
                        .ToList();
            }

            if (objectType == typeof(ChartOptionsStore))
            {
                return serializableProps
                   .Where(m => !OptionsStoreIgnoredProperties.Contains(m.Name))
                   .ToList();
            }

            return serializableProps;
        }

        private static HashSet<string> GraphOptionsIgnoredProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Palette", "NumChartRecentRows", "ComparisonTables", "SelectedStyle" };
        private static HashSet<string> OptionsStoreIgnoredProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ComparisonProvider" };

    }
}
