// Stand-in for Prism 6's Prism.Modularity.IModule (Prism is not served): a module the bootstrapper initializes.
namespace Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}
