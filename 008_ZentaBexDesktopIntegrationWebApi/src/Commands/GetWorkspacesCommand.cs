/*
 * Lists the workspaces the client returns, with no input besides the correlation id, and returns
 * them as an IList of WorkspaceDto. The whole list is written to the log via {@Result}, so each
 * element is destructured into the log event. Exceptions are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    /// <summary>
    /// No fields beyond the inherited correlation id, which is all the call needs.
    /// </summary>
    public class GetWorkspacesCommandArgs : CommandArgs
    {
    }

    public class GetWorkspacesCommand : ZentaBexWebApiCommand<IList<WorkspaceDto>>
    {
        private readonly GetWorkspacesCommandArgs _args;

        public GetWorkspacesCommand(GetWorkspacesCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<IList<WorkspaceDto>> Execute(CancellationToken cts = default)
        {
            Logger.Information("[CorrelationId = {Correlationid}] GetWorkspacesCommand.Execute started",
                _args.CorrelationId);

            try
            {
                var result = await this.ZentaBexWebApiClient.GetWorkspaces(_args.CorrelationId, cts);

                // A large list makes this log entry large too, since nothing here limits what is
                // destructured.
                Logger.Information("[CorrelationId = {Correlationid}] GetWorkspacesCommand.Execute returned {@Result}", 
                    _args.CorrelationId, result);

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {Correlationid}] GetWorkspacesCommand.Execute had this error", 
                    _args.CorrelationId);
                throw;
            }
        }
    }
}
