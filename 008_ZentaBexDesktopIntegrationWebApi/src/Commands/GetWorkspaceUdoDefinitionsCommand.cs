/*
 * Reads the Udo definitions of a workspace, optionally for a given version, and returns the
 * client's WorkspaceUdoDefinitionsDto. Execute logs the workspace id, awaits the client and logs
 * completion without the result. Any exception is logged and then rethrown. The completion and
 * error lines name GetWorkspaceUdoDefinitions.Execute, without the Command suffix the start line
 * uses, which matters when searching logs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class GetWorkspaceUdoDefinitionsCommandArgs : CommandArgs
    {
        public int WorkspaceId { get; set; }
        /// <summary>
        /// Nullable; null is passed to the client as is, and what it selects is up to the client.
        /// </summary>
        public int? Version { get; set; }
    }

    public class GetWorkspaceUdoDefinitionsCommand : ZentaBexWebApiCommand<WorkspaceUdoDefinitionsDto>
    {
        private readonly GetWorkspaceUdoDefinitionsCommandArgs _args;

        public GetWorkspaceUdoDefinitionsCommand(GetWorkspaceUdoDefinitionsCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<WorkspaceUdoDefinitionsDto> Execute(CancellationToken cts = default)
        {
            Logger.Information("[CorrelationId = {Correlationid}] GetWorkspaceUdoDefinitionsCommand.Execute started with workspaceId {WorkspaceId}",
                _args.CorrelationId, _args.WorkspaceId);

            try
            {
                var result = await this.ZentaBexWebApiClient.GetWorkspaceUdoDefinitions(_args.CorrelationId, _args.WorkspaceId, _args.Version, cts);

                Logger.Information("[CorrelationId = {Correlationid}] GetWorkspaceUdoDefinitions.Execute returned", 
                    _args.CorrelationId);

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {Correlationid}] GetWorkspaceUdoDefinitions.Execute had this error",
                    _args.CorrelationId);
                throw;
            }
        }
    }
}
