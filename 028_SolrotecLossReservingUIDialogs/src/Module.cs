using Prism.Modularity;
using Prism.Mef.Modularity;

namespace Solrotec.LossReserving.UI.Dialogs
{
    /// <summary>
    /// Exported under this name so the Prism MEF catalog can load the dialogs' assembly; it has no
    /// initialisation work to do.
    /// </summary>
    [ModuleExport("Solrotec.LossReserving.UI.Dialogs.Module", typeof(Module))]
    public class Module : IModule
    {
        public void Initialize()
        {
        }
    }
}
