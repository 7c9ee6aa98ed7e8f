/*
 * Runs service requests either at once or gathered into one combined request. CreateContext picks
 * the mode; callers Add requests, may add per-segment extra data and call SetRunAll, then call
 * Execute. The immediate mode runs each request inside Add, and its Execute does nothing. The
 * queued mode keeps the first request as the base, merges the project data of later ones into it,
 * maps their model types to combined ones, and runs once in Execute.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SyvaLio;
using Belnevan.Client.Common.Interfaces;

namespace Belnevan.Client.MIL.ServiceRequestLayer
{
    public abstract class ServiceRequestContext
    {
        public static ServiceRequestContext CreateContext(bool runLocally)
        {
            if (runLocally)
                return new NonQueuedServiceRequestContext();
            return new QueuedServiceRequestContext();
        }

        /// <summary>
        /// These defaults do nothing, so callers can use them on either context; only the queued
        /// context overrides them.
        /// </summary>
        public virtual void AddExtraDataForMack(String segmentLevelKey, object data) { }
        public virtual void SetRunAll() { }
        public abstract Task Add(ServiceRequest req);

        public abstract Task Execute();
    }

    class NonQueuedServiceRequestContext : ServiceRequestContext
    {

        public override async Task Add(ServiceRequest req)
        {
            await ServiceRequests.Instance.ExecuteService(req);
        }
        public override Task Execute()
        {
            return Task.CompletedTask;
        }
    }

    class QueuedServiceRequestContext : ServiceRequestContext
    {
        /// <summary>
        /// Only the first value for each segment key is kept; later values for that key are
        /// ignored.
        /// </summary>
        private readonly Dictionary<String, Object> extraDataDict = new Dictionary<string, object>();
        /// <summary>
        /// The first request added; later ones are folded into it, so its callback, token and other
        /// settings are used for the combined run.
        /// </summary>
        private ServiceRequest request = null;

        public override void AddExtraDataForMack(String segmentLevelKey, Object data)
        {
            if (!extraDataDict.ContainsKey(segmentLevelKey))
            {
                extraDataDict.Add(segmentLevelKey, data);
            }
        }

        public override Task Add(ServiceRequest req)
        {
            if (request == null)
            {
                request = req;
            }
            else
            {
                // A new segment key stores the incoming inner dictionary by reference; for a key
                // already present, only missing inner keys are added and existing values are kept.
                foreach (KeyValuePair<string, Dictionary<String, String>> pair in req.SelectedProjectData)
                {
                    if (!request.SelectedProjectData.ContainsKey(pair.Key))
                    {
                        request.SelectedProjectData.Add(pair.Key, pair.Value);
                    }

                    foreach (KeyValuePair<String, String> child in pair.Value)
                    {
                        if (!request.SelectedProjectData[pair.Key].ContainsKey(child.Key))
                        {
                            request.SelectedProjectData[pair.Key].Add(child.Key, child.Value);
                        }
                    }
                }
            }
            // This runs on every Add, the first one included, so the last mappable type decides;
            // e.g. Mack then Diagnostics ends as FutureModel2, while a later Heteroscedastic
            // leaves it unchanged.
            AdjustServiceModelType(req.Service);
            return Task.CompletedTask;
        }

        public override void SetRunAll() {
            if (request != null)
            {
                // Stores the current, already mapped Service, so the result depends on calling
                // this after the Adds.
                request.RenderEngineTag = new Tuple<ModelType, String>(request.Service, String.Empty);
            }

            base.SetRunAll();
        }

        private void AdjustServiceModelType(ModelType modelType)
        {
            switch (modelType)
            {
                case ModelType.Bootstrap:
                case ModelType.Mack:
                    request.Service = ModelType.NextGenSim;
                    break;
                case ModelType.Diagnostics:
                case ModelType.FutureModel1:
                    request.Service = ModelType.FutureModel2;
                    break;
            }
        }

        public override async Task Execute()
        {
            if (request != null)
            {
                // if need some adjustment on the value, could change here
                foreach (KeyValuePair<string, Dictionary<String, String>> pair in request.SelectedProjectData)
                {
                    Dictionary<String, String> value = request.SelectedProjectData[pair.Key];
                    // A segment whose extra data reads "1" gets "Yes" as its eighth MethodShow
                    // entry; every other segment gets "No".
                    if (extraDataDict.ContainsKey(pair.Key))
                    {
                        UpdateMethodShow(value, extraDataDict[pair.Key].ToString() == "1");
                    }
                    else
                    {
                        UpdateMethodShow(value, false);
                    }
                }
                
                // execute
                if (!await ServiceRequests.Instance.ExecuteService(request))
                {
                    request?.OnError();
                }
            }
        }

        /// <summary>
        /// Rebuilds MethodShow as exactly eight entries: the first seven are copied from the old
        /// list, padded with "No" and cut beyond seven, and the eighth comes from mackUltimate;
        /// "Yes,No,Yes" with true becomes "Yes,No,Yes,No,No,No,No,Yes".
        /// </summary>
        private static void UpdateMethodShow(Dictionary<String, String> dict, bool mackUltimate)
        {
            var symbol = dict.ContainsKey("MethodShow") ? dict["MethodShow"].Split(',') : new string[0];
            List<string> sList = new List<string>();
            for (int i = 0; i < 8; i++)
            {
                if (i == 7)
                {
                    sList.Add(mackUltimate ? "Yes" : "No");
                    continue;
                }

                if (symbol.Length > i)
                {
                    sList.Add(symbol[i]);
                }
                else
                {
                    sList.Add("No");
                }
            }

            var newMethodShow = String.Join(",",sList) ;
            // using extension method to add or update method show
            dict.AddOrUpdate("MethodShow", newMethodShow);
        }

    }
}
