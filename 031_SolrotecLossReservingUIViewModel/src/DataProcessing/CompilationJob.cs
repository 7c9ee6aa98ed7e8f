using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.ServiceExecutionLayer;
using Belnevan.Client.MIL.ServiceRequestLayer;

namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
    /// <summary>
    /// Sends one compilation's inputs as a "Compilation" request; the results (an XML document of
    /// result keys) are loaded into the compilation's tables on completion.
    /// </summary>
    class CompilationJob : DataProcessingJob
    {
        private readonly CompilationModel _compilation;
        private readonly XElement _input;

        public CompilationJob(CompilationModel compilation, XElement input, ITask task)
            : base(task)
        {
            _compilation = compilation;
            _input = input;
        }

        public async Task<ModelStatusType> Execute()
        {
            initialMessage = $"Running compilation {_compilation.Name}....";
            UpdateStatus(ModelStatusType.Processing, initialMessage);
            var args = new XmlDataBag { Source = _input.ToString() };

            var status = await ServiceRequests.Instance.ExecuteJob(CancellationToken.None, "Compilation", args, renderId,
                new ExecutionStatus(ServiceCallback));

            if (!status)
                completionSource.TrySetResult(ModelStatusType.Failed);

            return await completionSource.Task;
        }

        /// <summary>
        /// The result document's elements are the result keys. A status flag other than 1 fails
        /// the run with the engine's message and leaves the tables as they were.
        /// </summary>
        protected override void SuccessfulCompletion(IDataBag results, ModelStatusType status, List<string> systemmessages)
        {
            var xml = XElement.Parse(results.Source);
            var flag = (string)xml.Element("StatusFlag");
            if (flag != null && flag.Trim() != "1")
            {
                var message = (string)xml.Element("StatusMessage") ?? $"Compilation {_compilation.Name} failed";
                UnsuccessfulCompletion(ModelStatusType.Failed, new List<string> { message });
                return;
            }

            var kvps = new Dictionary<string, string>();
            foreach (var element in xml.Elements())
            {
                kvps[element.Name.LocalName] = element.Value;
            }

            _compilation.LoadFromMatlabResults(kvps);
            UpdateStatus(status, $"Compilation {_compilation.Name} completed");
            ClearState();
            completionSource.TrySetResult(status);
        }
    }
}
