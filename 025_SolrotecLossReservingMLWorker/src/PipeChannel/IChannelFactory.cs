/*
 * Produces a fresh proxy to the remote operation request source.
 */
using Solrotec.LossReserving.ML.Interface;
using System.ServiceModel;

namespace Solrotec.LossReserving.ML.Worker.PipeChannel
{
    interface IChannelFactory
    {
        IWcfOperationRequestSource CreateChannel();
    }
}
