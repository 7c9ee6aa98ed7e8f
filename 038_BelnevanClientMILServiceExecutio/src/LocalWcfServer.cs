/*
 * Implements the pipe-side WCF contract that the worker process calls. The worker pulls work
 * through GetOperationRequest, which turns the next ServiceEventData into a Request made of an id,
 * an operation name and named data items. The worker reports back through Complete, Fail and
 * UpdateWorkerStatus, and each of these is forwarded to the owning LocalRequestServer.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Collections.Generic;
using System.ServiceModel;
using Solrotec.LossReserving.ML.Interface;
using Belnevan.Client.Common.Interfaces;

namespace Belnevan.Client.MIL.ServiceExecutionLayer
{
    /// <summary>
    /// One instance serves all calls concurrently, so anything it shares must tolerate parallel
    /// access.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true)]
    class LocalWcfServer : IWcfOperationRequestSource
    {
        private readonly LocalRequestServer requestServer;
        private string matlabVersion = "Unknown";
        private ConcurrentDictionary<string, Request> inProcessQueue = new ConcurrentDictionary<string, Request>(StringComparer.OrdinalIgnoreCase);
        private ConcurrentQueue<Request> completed = new ConcurrentQueue<Request>();

        public LocalWcfServer(LocalRequestServer requestServer)
        {
            this.requestServer = requestServer;
        }

        public static void Configure(ServiceConfiguration config)
        {

        }

        /// <summary>
        /// Only status 0 reports a started worker and triggers readiness; other status values are
        /// ignored.
        /// </summary>
        public void UpdateWorkerStatus(int status, string version)
        {
            //status STARTED
            if (status == 0)
            {
                matlabVersion = version;
                requestServer.NotifyWorkerReady(version);
            }
        }

        public Request GetOperationRequest()
        {
            // This can block for up to one minute; a timeout gives the worker a null Request.
            var requestData = requestServer.StartProcessingNextRequest();
            return CreateRequest(requestData);
        }

        private Request CreateRequest(ServiceEventData requestData)
        {
            if (null == requestData)
            {
                return null;
            }

            // The id sent is RenderEngineUID, which the worker must send back in Complete or Fail
            // for the job to be found.
            return new Request
            {
                Id = requestData.RenderEngineUID,
                Operation = requestData.ServiceName,
                Data = LoadDataItems(requestData.InputXML),
            };
        }

        private DataHolder[] LoadDataItems(IDataBag dataBag)
        {
            // A bag that enumerates as key/value pairs sends one holder per pair with its raw
            // value; any other bag sends a single "xml" holder carrying its Source text.
            var parameters = dataBag as IEnumerable<KeyValuePair<string, object>>;
            if (null==parameters)//not a ComplexDataBag
            {
                return new[]
                {
                    new DataHolder {Name = "xml", StrValue = dataBag.Source}
                };
            }

            return parameters.Select(kvp => CreateHolder(kvp.Key, kvp.Value)).ToArray();
        }

        private DataHolder CreateHolder(string name, object value)
        {
            return new DataHolder
            {
                Name = name,
                Value = value,
            };
        }

        public void UpdateStatus(string id, int percent, string status)
        {
            requestServer.UpdateStatus(id, percent, status);
        }

        public void Complete(string id, DataHolder[] result)
        {
            // The results are wrapped so that LocalRequestServer can look up an "xml" entry by
            // name, ignoring case.
            requestServer.Complete(id, new WcfDataBag(result));
        }

        public void Fail(string id, string error)
        {
            requestServer.Fail(id, error);
        }
    }
}
