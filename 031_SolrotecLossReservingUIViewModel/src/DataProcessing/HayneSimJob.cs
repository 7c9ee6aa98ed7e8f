/*
 * Runs the HayneSim request for one segment. It sends the segment's data, its parameterization,
 * the transform's current Results and simulation options built from the project settings. It then
 * awaits the completion source, which the inherited service callback completes. On success the
 * transform loads the results and converts the standard exhibits. The job then releases its task
 * and transform before publishing the status.
 */
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.ServiceRequestLayer;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
    class HayneSimJob : DataProcessingJob
    {
        HayneDataTransform _dataTransform;
        ProjectSettings _settings;

        public HayneSimJob(HayneDataTransform dataTransform, ITask task, ProjectSettings settings)
            : base(task)
        {
            _dataTransform = dataTransform;
            _settings = settings;
        }

        public async Task<ModelStatusType> Execute(bool local)
        {
            initialMessage = $"Calculating MLESimulation for {_dataTransform.SegmentName}....";
            string requestType = "HayneSim";
            DataBag args = new DataBag();
            args.AddObject("Data", _dataTransform.ToMatlabSegmentData());
            args.AddObject("Parameters", _dataTransform.ToMatlabMLEParameterization());
            args.AddObject("FitResults", _dataTransform.Results);
            args.AddObject("Options", _dataTransform.ToMatlabMLESimulationOptions(_settings));

            var status = await ServiceRequests.Instance.ExecuteJob(CancellationToken.None, requestType, args, renderId,
                    new ExecutionStatus(ServiceCallback));

            // If the request is not accepted, Failed is set here so the await below still
            // completes.
            if (!status)
                completionSource.SetResult(ModelStatusType.Failed);

            return await completionSource.Task;
        }

        protected override void SuccessfulCompletion(IDataBag results, ModelStatusType status, System.Collections.Generic.List<string> systemmessages)
        {
            _dataTransform.LoadResults(results);
            string msg = $"MLESimulation completed for {_dataTransform.SegmentName}";
            // A failed conversion only changes the message; the completion status published below
            // stays as received.
            if (!_dataTransform.FromMatlabStandardExhibitsResults())
                msg = "MLESimulation failed - failed to transform Matlab results";
            systemmessages.Add(msg);
            UpdateStatus(status, msg);
            ClearState();
            // Report that analysis is completed
            completionSource.SetResult(status);

        }

        protected override void ClearState()
        {
            // Calls the base method to drop the task reference, then drops the transform; after
            // this the job can no longer update status or read results.
            base.ClearState();
            _dataTransform = null;
        }
    }
}
