// Stand-in for Prism 6's Prism.Mef.MefServiceLocatorAdapter (Prism is not served): the service
// locator over a MEF CompositionContainer. An instance is the one export of the type (under the key
// as contract name when one is given); asking for a type nothing exports is an ActivationException.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using CommonServiceLocator;

namespace Prism.Mef
{
    public class MefServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly CompositionContainer _compositionContainer;

        public MefServiceLocatorAdapter(CompositionContainer compositionContainer)
        {
            _compositionContainer = compositionContainer ?? throw new ArgumentNullException(nameof(compositionContainer));
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            var exports = _compositionContainer.GetExports(serviceType, null, key).ToList();
            if (exports.Count > 0)
                return exports.Single().Value;
            throw new ActivationException(FormatActivationExceptionMessage(new CompositionException("Export not found"), serviceType, key));
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return _compositionContainer.GetExportedValues<object>(AttributedModelServices.GetContractName(serviceType)).ToList();
        }
    }
}
