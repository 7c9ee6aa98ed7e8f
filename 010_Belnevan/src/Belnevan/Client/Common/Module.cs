namespace Belnevan.Client.Common
{
    using Prism.Mef.Modularity;
    using Prism.Modularity;

    /// <summary>
    /// When a module is installed, everything that it exports is immediately available to the rest of the application.
    /// </summary>
    [ModuleExport("Belnevan.Client.Common.Module", typeof(Module))]
    public class Module : IModule
    {
		/// <summary>
		/// Notifies the module that it has be initialized.
		/// </summary>
		public void Initialize()
        {
        }
    }
}
