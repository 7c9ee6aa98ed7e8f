/*
 * Sends a workspace's Udo definitions to the client and returns the TableLibraryVersionDto it
 * answers with. Execute logs the workspace id, awaits the client, then logs the result and returns
 * it. Any exception is logged with the correlation id and rethrown. The result is logged with
 * {Result} without @, so Serilog records it as a scalar, normally through ToString, not as its
 * fields.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class SetWorkspaceUdoDefinitionsCommandArgs : CommandArgs
    {
        public int WorkspaceId { get; set; }
        /// <summary>
        /// Sent to the client as given; this command neither validates nor alters it.
        /// </summary>
        public WorkspaceUdoDefinitionsDto UdoDefinitions { get; set; }
    }

    public class SetWorkspaceUdoDefinitionsCommand : ZentaBexWebApiCommand<TableLibraryVersionDto>
    {
        private readonly SetWorkspaceUdoDefinitionsCommandArgs _args;

        public SetWorkspaceUdoDefinitionsCommand(SetWorkspaceUdoDefinitionsCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<TableLibraryVersionDto> Execute(CancellationToken cts = default)
        {
            Logger.Information("[CorrelationId = {Correlationid}] SetWorkspaceUdoDefinitionsCommand.Execute started with workspaceId {WorkspaceId}",
                _args.CorrelationId, _args.WorkspaceId);

            try
            {
                var result = await this.ZentaBexWebApiClient.SetWorkspaceUdoDefinitions(_args.CorrelationId, _args.WorkspaceId, _args.UdoDefinitions, cts);

                Logger.Information("[CorrelationId = {Correlationid}] SetWorkspaceUdoDefinitionsCommand.Execute returned {Result}",
                    _args.CorrelationId, result);

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {Correlationid}] SetWorkspaceUdoDefinitionsCommand.Execute had this error",
                    _args.CorrelationId);
                throw;
            }
        }
    }
}
