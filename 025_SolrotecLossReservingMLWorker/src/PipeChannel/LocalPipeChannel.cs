/*
 * Adapts a remote request source, reached through a WCF channel, to the worker's pull-based
 * IOperationRequestSource. Every remote call goes through EnsureOpenChannel. It reuses the current
 * channel while it is Opened and otherwise creates and opens a new one from the factory, so a
 * broken channel is replaced on the next call. Incoming requests are wrapped in LocalRequest,
 * which sends its progress, completion and failure back over the same channel along with the
 * request id. Results collect in a LocalResponse, which is frozen once its data is handed over.
 */
using Solrotec.LossReserving.ML.Interface;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.Services;
using Belnevan.Client.MIL.ServiceExecutionLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Solrotec.LossReserving.ML.Worker.PipeChannel
{
    internal class LocalPipeChannel : IOperationRequestSource
    {
        private ICommunicationObject _wcfChannel;
        private readonly IChannelFactory _channelFactory;
        private readonly string _mlVersion;

        public LocalPipeChannel(IChannelFactory channelFactory, string mlVersion)
        {
            _channelFactory = channelFactory;

            _mlVersion = mlVersion;
            // The constructor already opens a channel and reports status 0 with the runtime
            // version, so construction throws if that first call fails.
            EnsureOpenChannel().UpdateWorkerStatus(0, mlVersion);

            Completed = false;
        }

        public bool Completed { get; private set; }

        private IWcfOperationRequestSource EnsureOpenChannel()
        {
            // Only an Opened channel is reused; in any other state the reference is replaced by a
            // newly created and opened channel.
            if (_wcfChannel != null)
            {
                if (_wcfChannel.State == CommunicationState.Opened)
                    return (IWcfOperationRequestSource)_wcfChannel;
            }

            var channel = _channelFactory.CreateChannel();
            // The proxy returned by a WCF ChannelFactory also implements ICommunicationObject,
            // which this cast relies on for State and Open.
            _wcfChannel = (ICommunicationObject)(channel);
            _wcfChannel.Open();
            return channel;
        }

        public IRequest GetNextRequest()
        {
            try
            {
                var request = EnsureOpenChannel().GetOperationRequest();
                // A null request means nothing was available; Completed is left as it is and
                // Processor simply polls again.
                if (request == null)
                    return null;

                return new LocalRequest(this, request);
            }
            catch (CommunicationException ex)
            {
                // Completed becomes true only when the CommunicationException wraps an
                // IOException; otherwise it is reset to false and the caller retries. Exceptions
                // of other types propagate to the caller.
                var inner = ex.InnerException as System.IO.IOException;
                Completed = inner != null;
                return null;
            }
        }

        private void Fail(string id, string error)
        {
            EnsureOpenChannel().Fail(id, error);
        }

        private void ReportProgress(string id, int percent, string status)
        {
            EnsureOpenChannel().UpdateStatus(id, percent, status);
        }

        private void Complete(string id, DataHolder[] data)
        {
            EnsureOpenChannel().Complete(id, data);
        }

        /// <summary>
        /// Binds one remote request to its owning channel so that progress, completion and failure
        /// are sent with this request's id.
        /// </summary>
        class LocalRequest : IRequest
        {
            private LocalPipeChannel localPipeChannel;
            private WcfDataBag data;
            private IProgress<int> progress = new Progress<int>();
            private LocalResponse response = new LocalResponse();

            public LocalRequest(LocalPipeChannel localPipeChannel, Interface.Request dataObject)
            {
                this.localPipeChannel = localPipeChannel;

                Id = dataObject.Id;
                Operation = dataObject.Operation;
                data = new WcfDataBag(dataObject.Data);
            }

            public string Id { get; private set; }
            public string Operation { get; private set; }

            public IDataBag Parameters => data;
            public IResponse Response => response;
            public IProgress<int> Progress => progress;

            public void ReportProgress(int percent, string status)
            {
                localPipeChannel.ReportProgress(Id, percent, status);
            }

            public void Complete()
            {
                localPipeChannel.Complete(Id, response.GetData());
            }

            public void Fail(string error)
            {
                localPipeChannel.Fail(Id, error);
            }
        }

        class LocalResponse : IResponse
        {
            /// <summary>
            /// Keys are case-insensitive, so adding "Total" after "total" replaces the earlier
            /// holder.
            /// </summary>
            Dictionary<string, DataHolder> data = new Dictionary<string, DataHolder>(StringComparer.OrdinalIgnoreCase);
            bool frozen = false;

            public void AddObject<T>(string key, T value)
            {
                if (frozen) throw new InvalidOperationException();

                var holder = new DataHolder
                {
                    Name = key
                };

                // Strings go to StrValue; any other value, including null, goes to Value.
                if ((holder.StrValue = value as String) == null)
                {
                    holder.Value = value;
                }

                data[key] = holder;
            }

            public void AddObject<T>(string key, T[] value)
            {
                if (frozen) throw new InvalidOperationException();

                throw new NotImplementedException();
            }

            public void AddObject<T>(string key, T[][] value)
            {
                if (frozen) throw new InvalidOperationException();

                throw new NotImplementedException();
            }

            private void Freeze()
            {
                frozen = true;
            }

            /// <summary>
            /// Calling this freezes the response, so every later AddObject call throws
            /// InvalidOperationException.
            /// </summary>
            public DataHolder[] GetData()
            {
                Freeze();
                return data.Values.ToArray();
            }
        }
    }
}
