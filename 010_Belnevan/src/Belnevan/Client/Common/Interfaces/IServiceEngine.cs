/*
 * Contract for running computation services locally or against a remote server: ExecuteService
 * starts a run, reports through an ExecutionStatus callback and optional progress, and takes a
 * cancellation token; runs can also be cancelled by render id, listed by status, or compiled.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Belnevan.Client.Common.Interfaces
{
    /// <summary>
    /// Completion callback receiving the render id and tag, a result bag, system messages and a
    /// status defaulting to NA.
    /// </summary>
    public delegate void ExecutionStatus(string RenderEngineID, object RenderEngineTag, IDataBag results, List<string> SystemMessages, ModelStatusType Status = ModelStatusType.NA);

    public interface IServiceEngine
    {
        String RVMSite { get; set; }
        Boolean AlwaysShowLogin { get; set; }
        Boolean RVMReady { get;} //Is RVM Compiler Available

        Task<Boolean> ExecuteService(ExecutionStatus ServiceCompletedCallback, CancellationToken token, IDataBag ServiceXML, string Model, string RenderEngineUID, object RenderEngineTag = null, String Descriptor = "", String Description = "", bool ExecuteLocally = true, string remoteServerUrl = null, string userEmail = null, IProgress<string> progress = null);
        Boolean ExecuteCancel(String RenderID);
        List<InternalStatus> GetExecutionStatus();
        String GetRuntimeVersion();
        void InitializeMatlabRuntime(Action<Boolean> matlabInitComplete);

        Task<string> RunCompilation(string input);
    }
}
