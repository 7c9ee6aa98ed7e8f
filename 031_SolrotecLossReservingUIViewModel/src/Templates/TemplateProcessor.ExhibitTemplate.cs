/*
 * Builds an exhibit template from a dynamic definition, sets factors, exhibit type and folder id,
 * then adds it to the ExhibitTemplates collection.
 */
using System.Collections.Generic;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public partial class TemplateProcessor : ITemplateProcessor
    {
        private ExhibitTemplate CreateExhibitTemplate(dynamic def)
        {
            var item = CreateDataTemplate<ExhibitTemplate>(def);

            item.HasFactors = GetBoolean(def.factors, false);

            item.ExhibitType = GetExhibitType(def.exhibitType);
            // An Unknown type is inferred instead: templates that use the develop function become
            // DFBased, all others BFBased.
            if (item.ExhibitType == ExhibitType.Unknown)
            {
                if (item.UsesDevelopFunction())
                {
                    item.ExhibitType = ExhibitType.DFBased;
                }
                else
                {
                    item.ExhibitType = ExhibitType.BFBased;
                }
            }

            if (HasProperty(def, "folderId"))
            {
                item.FolderId = def.folderId.ToObject<int>();
            }


            // Added only after every field is set, so a failing ToObject call leaves the
            // collection unchanged.
            ExhibitTemplates.Add(item);

            return item;
        }

        public static bool HasProperty(dynamic obj, string name)
        {
            var t = ((object)obj).GetType();
            // JObject keys are not CLR properties, so reflection alone would never find them.
            if (t == typeof(Newtonsoft.Json.Linq.JObject))
                return ((Newtonsoft.Json.Linq.JObject)obj)[name] != null;
            return t.GetProperty(name) != null;
        }
    }
}
