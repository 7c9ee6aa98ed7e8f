// Stand-in for Prism 6's module catalog (Prism is not served): the modules a bootstrapper knows,
// each with its name, type and state. Under MEF the module manager adds the [ModuleExport]
// modules it finds in the container.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Modularity
{
    public enum ModuleState
    {
        NotStarted,
        Initializing,
        Initialized
    }

    public class ModuleInfo
    {
        public ModuleInfo(string name, string type)
        {
            ModuleName = name;
            ModuleType = type;
        }

        public string ModuleName { get; set; }

        /// <summary>The assembly-qualified name of the module's type.</summary>
        public string ModuleType { get; set; }

        public ModuleState State { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void AddModule(ModuleInfo moduleInfo);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> _modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules => _modules;

        public void AddModule(ModuleInfo moduleInfo)
        {
            if (moduleInfo == null)
                throw new ArgumentNullException(nameof(moduleInfo));
            if (_modules.Any(m => m.ModuleName == moduleInfo.ModuleName))
                throw new InvalidOperationException("The catalog already holds a module named '" + moduleInfo.ModuleName + "'.");
            _modules.Add(moduleInfo);
        }
    }

    public interface IModuleManager
    {
        void Run();
    }
}
