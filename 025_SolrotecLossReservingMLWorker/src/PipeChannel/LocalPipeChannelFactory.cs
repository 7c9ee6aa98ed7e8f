/*
 * Builds a WCF named-pipe client once, for an address on localhost named by the pipe name, and
 * then hands out proxies from that shared ChannelFactory. It can also wrap itself in a
 * LocalPipeChannel. The binding allows messages up to Int32.MaxValue bytes and send and receive
 * timeouts of 20 days. As a result, a long wait for the next request or a large result does not
 * time out the call.
 */
using Solrotec.LossReserving.ML.Interface;
using System;
using System.Security;
using System.ServiceModel;

namespace Solrotec.LossReserving.ML.Worker.PipeChannel
{
    class LocalPipeChannelFactory : IChannelFactory
    {
        private readonly string _pipeName;
        readonly NetNamedPipeBinding binding;
        EndpointAddress address;
        ChannelFactory<IWcfOperationRequestSource> wcfFactory;

        public LocalPipeChannelFactory(string pipeName)
        {
            _pipeName = pipeName;

            binding = new NetNamedPipeBinding()
            {
                ReceiveTimeout = TimeSpan.FromDays(20d),
                SendTimeout = TimeSpan.FromDays(20d),
                MaxReceivedMessageSize = Int32.MaxValue
            };

            var url = $"net.pipe://localhost/{_pipeName}";
            address = new EndpointAddress(url);
            wcfFactory = new ChannelFactory<IWcfOperationRequestSource>(binding, address);
        }

        public IWcfOperationRequestSource CreateChannel()
        {
            return wcfFactory.CreateChannel();
        }

        public IOperationRequestSource Create(string mlVersion)
        {
            return new LocalPipeChannel(this, mlVersion);
        }
    }
}
