/*
 * A Prism module exported through MEF. It receives the event aggregator through its constructor,
 * and when Prism initialises the module it stores that aggregator on the ObjectManager singleton
 * so the rest of the view model can reach it.
 */
using System.ComponentModel.Composition;
using Prism.Events;
using Prism.Modularity;
using Prism.Mef.Modularity;

namespace Solrotec.LossReserving.UI.ViewModel
{
    [ModuleExport("Solrotec.LossReserving.UI.ViewModel.Module", typeof(Module))]
    public class Module : IModule
    {
        private IEventAggregator _eventAggregator;

        [ImportingConstructor]
        public Module(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void Initialize()
        {
            ObjectManager.Instance.EventAggregator = _eventAggregator;
        }
    }
}
