/*
 * Runs a MackFit calculation for one data segment through the service request layer and loads its
 * results back into that segment's MackDataTransform. Execute packs the segment data and MLE
 * parameters into a DataBag and submits the job. It then awaits completionSource, which ends as
 * Error if submission fails, or with the status passed to SuccessfulCompletion.
 * SuccessfulCompletion converts the returned results, reports a message, clears the job's state
 * and resolves that same completion source.
 */
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.ServiceRequestLayer;
using RVMService;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
    internal class MackFitJob : DataProcessingJob
    {
        MackDataTransform _dataTransform;
        public MackFitJob(MackDataTransform dataTransform, Belnevan.Client.Common.ITask task) : base(task)
        {
            _dataTransform = dataTransform;
        }
        public async Task<ModelStatusType> Execute(bool local)
        {
            Local = local;
            initialMessage = $"Starting MackFit for {_dataTransform.SegmentName}....";
            string mackFitJob = "MackFit";
            // The "Data" and "Parameters" keys and the "MackFit" job name are what the submitted
            // job receives, so renaming them changes the request.
            Belnevan.Client.Common.Interfaces.DataBag MackfitDataBag = new Belnevan.Client.Common.Interfaces.DataBag();
            MackfitDataBag.AddObject("Data", _dataTransform.ToMatlabSegmentData());
            MackfitDataBag.AddObject("Parameters", _dataTransform.ToMatlabMLEParameterization());
            bool OK = await ServiceRequests.Instance.ExecuteJob(CancellationToken.None, mackFitJob, MackfitDataBag, renderId, ServiceCallback);
            // Only a failed submission completes the task here; otherwise Execute keeps waiting
            // until SuccessfulCompletion sets the result.
            if (!OK)
                completionSource.SetResult(ModelStatusType.Error);
            return await completionSource.Task;
        }
        private void DumpMackToFile()
        {
            StringBuilder dumpFile = new StringBuilder();
            dumpFile.AppendLine("");
            DumpToString<Mack>(_dataTransform, dumpFile);
            Log(dumpFile.ToString(), "M");
        }
        protected override void SuccessfulCompletion(IDataBag results, ModelStatusType status, List<String> systemmessages)
        {
            // LoadResults must come before the From* conversions below, which read the loaded
            // results.
            _dataTransform.LoadResults(results);
            if (this.RunDataDump) DumpMackToFile();
            string msg = $"MackFit completed for {_dataTransform.SegmentName}";

            // All three conversions are attempted even when an earlier one fails, and any failure
            // replaces the success message.
            if (!_dataTransform.FromMatlabParameterResults()) { msg = "MackFit failed - failed to transform Matlab results"; };
            if (!_dataTransform.FromMatlabPlotData()) { msg = "MackFit failed - failed to transform Matlab results"; };
            if (!_dataTransform.FromMatlabLabelResults()) { msg = "MackFit failed - failed to transform Matlab results"; };
            systemmessages.Add(msg);
            UpdateStatus(status, msg);
            // ClearState nulls _dataTransform, so it must run after every use of the transform
            // above.
            ClearState();
            completionSource.SetResult(status);
        }
        protected override void ClearState()
        {
            base.ClearState();
            _dataTransform = null;
        }
    }
}
