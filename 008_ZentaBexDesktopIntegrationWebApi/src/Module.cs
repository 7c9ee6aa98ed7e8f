/*
 * Registers this assembly as a Prism MEF module whose Initialize method does no setup.
 */
using Prism.Mef.Modularity;
using Prism.Modularity;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk
{
    [ModuleExport("ZentaBex.DesktopIntegration.WebApi.Sdk.Module", typeof(Module))]
    public class Module : IModule
    {
        public void Initialize()
        {
        }
    }
}
