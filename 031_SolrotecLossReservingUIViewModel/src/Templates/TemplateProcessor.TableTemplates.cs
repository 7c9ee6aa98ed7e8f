/*
 * Builds table templates from dynamic definitions; CreateDataTemplate fills the shared name and id
 * fields through CreateTemplate, then adds decimals, display type and formula.
 */
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public partial class TemplateProcessor : ITemplateProcessor
    {
        private T CreateTemplate<T>(dynamic def)
            where T : TableTemplateBase, new()
        {
            var template = new T();

            // Without an id, LocalId keeps the value the new template already has.
            if(def.id != null)
            {
                template.LocalId = def.id;
            }

            template.Name = def.name;
            template.ShortName = def.shortName;

            return template;
        }

        private T CreateDataTemplate<T>(dynamic def)
            where T : TableTemplateBase, new()
        {
            T template = CreateTemplate<T>(def);

            // A missing decimals entry becomes -1.
            template.Decimals = def.decimals ?? (short)-1;
            template.DisplayType = GetDisplayType(def.displayType);
            template.Expression = def.formula;

            return template;
        }
    }
}
