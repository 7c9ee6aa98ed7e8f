/*
 * Wraps one client call that checks in a project, identified by workspace and project ids, as a
 * command returning the call's boolean result. The constructor only stores the args. Execute logs
 * the start with both ids, awaits the client, then logs the result and returns it. Any exception
 * is logged with the correlation id and rethrown unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class CheckInProjectCommandArgs : CommandArgs
    {
        public int WorkspaceId { get; set; }
        public int ProjectId { get; set; }
    }

    public class CheckInProjectCommand : ZentaBexWebApiCommand<bool>
    {
        private readonly CheckInProjectCommandArgs _args;

        public CheckInProjectCommand(CheckInProjectCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<bool> Execute(CancellationToken cts = default)
        {
            Logger.Information("[CorrelationId = {Correlationid}] CheckInProjectCommand.Execute started with workspaceId {WorkspaceId}, projectId {ProjectId}",
                _args.CorrelationId, _args.WorkspaceId, _args.ProjectId);

            try
            {
                // The cancellation token goes straight through to the client; this class adds no
                // timeout or retry of its own.
                var result = await this.ZentaBexWebApiClient.CheckInProject(_args.CorrelationId, _args.WorkspaceId, _args.ProjectId, cts);

                Logger.Information("[CorrelationId = {Correlationid}] CheckInProjectCommand.Execute returned {Result}",
                    _args.CorrelationId, result);

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {Correlationid}] CheckInProjectCommand.Execute had this error",
                    _args.CorrelationId);
                throw;
            }
        }
    }
}
