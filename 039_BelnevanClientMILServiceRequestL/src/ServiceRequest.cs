/*
 * Data holder for one model service call: the callback, cancellation token, per-segment project
 * data, model type, render-engine identifiers and where to run it. ServiceRequestContext either
 * passes it straight to ServiceRequests.Instance.ExecuteService or merges later requests into a
 * first one, changing its SelectedProjectData, Service and RenderEngineTag before running it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Belnevan.Client.MIL.ServiceRequestLayer
{
    public class ServiceRequest
    {
        /// <summary>
        /// Only the first five arguments are required; by default the call is not run locally, has
        /// no remote URL, and gets empty descriptor, description and file path.
        /// </summary>
        public ServiceRequest(ServiceRequests.ServiceStatus serviceCallback, CancellationToken token, Dictionary<string, Dictionary<string,string>> selectedProjectData, ModelType service, string renderEngineUID, object renderEngineTag = null, string descriptor = "", string description = "", bool executeLocally = false, string remoteServerUrl = null,  string filePath = "")
        {
            ServiceCallback    = serviceCallback;
            Token              = token;
            SelectedProjectData= selectedProjectData;
            Service            = service;
            RenderEngineUID    = renderEngineUID;
            RenderEngineTag    = renderEngineTag;
            Descriptor         = descriptor;
            Description        = description;
            ExecuteLocally     = executeLocally;
            RemoteServerUrl    = remoteServerUrl;
            FilePath           = filePath;
        }

        public ServiceRequests.ServiceStatus                            ServiceCallback     { get; set; }
        public CancellationToken                                        Token               { get; set; }
        /// <summary>
        /// The outer key is the segment key that the queued context also uses for its extra data;
        /// inner dictionaries may hold a "MethodShow" entry that it rewrites.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>>           SelectedProjectData { get; set; }
        public ModelType                                                Service             { get; set; }
        public string                                                   RenderEngineUID     { get; set; }
        public object                                                   RenderEngineTag     { get; set; }
        public string                                                   Descriptor          { get; set; }
        public string                                                   Description         { get; set; }
        public bool                                                     ExecuteLocally      { get; set; }
        public string                                                   RemoteServerUrl     { get; set; }
        public string                                                   FilePath            { get; set; }
        /// <summary>
        /// The constructor leaves this unset; the queued context calls it when ExecuteService
        /// returns false.
        /// </summary>
        public Action                                                   OnError             { get; set; }
    }
}
