/*
 * Retrieves one workspace by id and returns the client's WorkspaceDto. It logs the start, the full
 * result via Serilog destructuring ({@Result}), and any error before rethrowing it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class GetWorkspaceCommandArgs : CommandArgs
    {
        public int WorkspaceId { get; set; }
    }

    public class GetWorkspaceCommand : ZentaBexWebApiCommand<WorkspaceDto>
    {
        private readonly GetWorkspaceCommandArgs _args;

        public GetWorkspaceCommand(GetWorkspaceCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        /// <summary>
        /// The token is handed to the client unchanged; whether the call stops early depends on the
        /// client.
        /// </summary>
        public override async Task<WorkspaceDto> Execute(CancellationToken cts = default)
        {
            Logger.Information("[CorrelationId = {Correlationid}] GetWorkspaceCommand.Execute started",
                _args.CorrelationId);

            try
            {
                var result = await this.ZentaBexWebApiClient.GetWorkspace(_args.CorrelationId, _args.WorkspaceId, cts);

                Logger.Information("[CorrelationId = {Correlationid}] GetWorkspaceCommand.Execute returned {@Result}",
                    _args.CorrelationId, result);

                return result;
            }
            catch (Exception ex)
            {
                // The error entry carries only the correlation id, not the workspace id. The
                // exception object is attached for its message and stack trace.
                Logger.Error(ex, "[CorrelationId = {Correlationid}] GetWorkspaceCommand.Execute had this error",
                    _args.CorrelationId);
                throw;
            }
        }
    }
}
