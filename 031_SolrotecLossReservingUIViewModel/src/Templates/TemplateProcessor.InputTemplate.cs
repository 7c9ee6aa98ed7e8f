/*
 * Builds an input template from a dynamic definition: common data-template fields first, then
 * shape and resizing, then overrides applied only when the definition carries those properties.
 */
using System;
using System.Data;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel.Templates;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public partial class TemplateProcessor : ITemplateProcessor
    {

        #region Private Function
        private InputTemplate CreateInputTemplate(dynamic def)
        {
            InputTemplate template = this.CreateDataTemplate<InputTemplate>(def);
            template.Shape = this.GetShape(def.arrayType);
            // A missing resizable value falls back to false.
            template.Resizable = this.GetBoolean(def.resizable, false);
            if (HasProperty(def, "extendedShape"))
            {
                string extendedShape = def.extendedShape;
                // Replaces the shape taken from arrayType; Enum.Parse throws if the text names no
                // ValueShape member.
                template.Shape = (ValueShape)Enum.Parse(typeof(ValueShape), extendedShape);
            }
            if (HasProperty(def, "displayTotals"))
            {
                bool val;
                // Text other than "true" or "false" (any case) leaves DisplayTotalsRow at its
                // existing value.
                if (bool.TryParse((string)def.displayTotals, out val))
                {
                    template.DisplayTotalsRow = val;
                }
                
            }
            if (HasProperty(def, "folderId"))
            {
                template.FolderId = def.folderId.ToObject<int>();
            }
            return template;
        }
        #endregion
    }

}
