using Prism.Mef.Modularity;
using Prism.Modularity;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// Exported under this name so the Prism MEF catalog loads the controls assembly (its MEF
    /// exports, such as the defaults editors); it has no initialisation work to do.
    /// </summary>
    [ModuleExport("Solrotec.LossReserving.UI.Controls.Module", typeof(Module))]
    public class Module : IModule
    {
        public void Initialize()
        {
        }
    }
}
