/*
 * Registers the services assembly as a Prism module, exported through MEF under a fixed name; its
 * Initialize does no work.
 */
using Prism.Modularity;
using Prism.Mef.Modularity;

namespace Solrotec.LossReserving.Services
{
    [ModuleExport("Solrotec.LossReserving.Services.Module", typeof(Module))]
    public class Module : IModule
    {
        public void Initialize()
        {
        }
    }
}
