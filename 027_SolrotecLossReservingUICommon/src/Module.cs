/*
 * Exports this assembly as a Prism MEF module under a fixed name; Initialize has no work.
 */
using Prism.Modularity;
using Prism.Mef.Modularity;

namespace Solrotec.LossReserving.UI.Common
{
    [ModuleExport("Solrotec.LossReserving.UI.Common.Module", typeof(Module))]
    public class Module : IModule
    {
        public void Initialize()
        {
            
        }
    }
}
