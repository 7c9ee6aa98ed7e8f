/*
 * Sends one segment's data and parameterization to the service as a HayneFit request, then waits
 * for the inherited callback to report a final status. Execute awaits the completion source
 * instead of the request, so its result comes from a completion handler, or is Failed when the
 * request is not accepted. On success the transform loads the results and may dump them to the
 * Hayne file. It then converts the parameters, plot data and labels.
 */
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.ServiceRequestLayer;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
    class HayneFitJob : DataProcessingJob
    {
        HayneDataTransform _dataTransform;

        public HayneFitJob(HayneDataTransform dataTransform, ITask task)
            : base(task)
        {
            _dataTransform = dataTransform;
        }

        public async Task<ModelStatusType> Execute(bool local)
        {
            initialMessage = $"Calculating MLEFit for {_dataTransform.SegmentName}....";
            string requestType = "HayneFit";
            DataBag args = new DataBag();
            args.AddObject("Data", _dataTransform.ToMatlabSegmentData());
            args.AddObject("Parameters", _dataTransform.ToMatlabMLEParameterization());

            var status = await ServiceRequests.Instance.ExecuteJob(CancellationToken.None, requestType, args, renderId,
                    new ExecutionStatus(ServiceCallback));

            // When the request is not accepted, the job is marked Failed here so that the await
            // below still returns.
            if (!status)
                completionSource.SetResult(ModelStatusType.Failed);

            return await completionSource.Task;
        }
        private void DumpHayneToFile()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("");
            sb.AppendLine(_dataTransform.Analysis.TableType.ToString() + " " + _dataTransform.Analysis.TableTypeEx.ToString());
            sb.AppendLine("");
            DumpToString(_dataTransform, sb);
            // The "H" tag sends this dump to HayneDataDump.csv.
            Log(sb.ToString(), "H");
        }

        protected override void SuccessfulCompletion(IDataBag results, ModelStatusType status, List<string> systemmessages)
        {
            _dataTransform.LoadResults(results);
            if (RunDataDump)
                DumpHayneToFile();

            string msg = $"MLEFit completed for {_dataTransform.SegmentName}";
            // All three conversions run even if an earlier one fails. Any failure replaces the
            // message, but the status published below is still the one received.
            if (!_dataTransform.FromMatlabParameterResults())
                msg = "MLEFit failed - failed to transform Matlab results";
            if (!_dataTransform.FromMatlabPlotData())
                msg = "MLEFit failed - failed to transform Matlab results";
            if (!_dataTransform.FromMatlabLabelResults())
                msg = "MLEFit failed - failed to transform Matlab results";

            systemmessages.Add(msg);
            UpdateStatus(status, msg);
            ClearState();
            // Report that analysis is completed
            completionSource.SetResult(status);
        }

        private void ClearState()
        {
            base.ClearState();
            _dataTransform = null;
        }
    }
}
