using Prirebex.Model.ModelXsd;
using Solrotec.LossReserving.UI.ViewModel.ViewModel;
using System;
using System.Data;
using Prirebex.Model.Interface;
using Prirebex.Model.Properties;
using Prirebex.Model.Report;
using Prirebex.ViewModel.Reserve;
using Prirebex.ViewModel.Tools;
using Solrotec.LossReserving.UI.ViewModel.Common.DataGrid;
using Solrotec.LossReserving.UI.ViewModel.Resolver.Interface;
using Solrotec.LossReserving.UI.ViewModel.Templates;
using Solrotec.LossReserving.UI.ViewModel.Tools;
using Solrotec.LossReserving.UI.ViewModel.ViewModel.Reserve;
using Prirebex.Model.ModelXsd.Template;
using Prirebex.Model.ModelXsd.ExperienceAdjustment;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public partial class TemplateProcessor : ITemplateProcessor
    {

        #region Private Function
        /// <summary>
        /// Builds an input template from a loosely typed definition; only arrayType and resizable
        /// are always read, the other keys apply only when present.
        /// </summary>
        private InputTemplate CreateInputTemplate(dynamic def)
        {
            InputTemplate template = this.CreateDataTemplate<InputTemplate>(def);
            template.Shape = this.GetShape(def.arrayType);
            template.Resizable = this.GetBoolean(def.resizable, false);
            if (this.HasProperty(def, "extendedShape"))
            {
                string extendedShape = def.extendedShape;
                // Overrides the shape from arrayType; Enum.Parse is case-sensitive and throws on a
                // name ValueShape lacks.
                template.Shape = (ValueShape)Enum.Parse(typeof(ValueShape), extendedShape);
            }
            if (this.HasProperty(def, "displayTotals"))
            {
                bool val;
                // A displayTotals value that is not "true" or "false" is ignored, leaving
                // DisplayTotalsRow unchanged.
                if (bool.TryParse((string)def.displayTotals, out val))
                {
                    template.DisplayTotalsRow = val;
                }
                
            }
            if (this.HasProperty(def, "folderId"))
            {
                // ToObject<int> throws if folderId cannot convert to an integer.
                template.FolderId = def.folderId.ToObject<int>();
            }
            return template;
        }
        #endregion
    }

}
