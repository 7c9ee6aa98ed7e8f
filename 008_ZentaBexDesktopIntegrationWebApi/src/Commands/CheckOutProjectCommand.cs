/*
 * Asks the Web API client to check out one project in a workspace and reports success as a bool.
 * The args carry the workspace and project ids, plus the correlation id that tags each log line
 * and is sent with the call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class CheckOutProjectCommandArgs : CommandArgs
    {
        public int WorkspaceId { get; set; }
        public int ProjectId { get; set; }
    }

    public class CheckOutProjectCommand : ZentaBexWebApiCommand<bool>
    {
        private readonly CheckOutProjectCommandArgs _args;

        public CheckOutProjectCommand(CheckOutProjectCommandArgs args,
            ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient) : base(logger,
            zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<bool> Execute(CancellationToken cts = default)
        {
            var correlationId = _args.CorrelationId;

            Logger.Information("[CorrelationId = {Correlationid}] CheckOutProjectCommand.Execute started with workspaceId {WorkspaceId}, projectId {ProjectId}", correlationId, _args.WorkspaceId, _args.ProjectId);

            try
            {
                // Nothing from the client call is used. Reaching the next line is what makes the
                // command return true.
                await ZentaBexWebApiClient.CheckOutProject(correlationId, _args.WorkspaceId, _args.ProjectId, cts);

                Logger.Information("[CorrelationId = {Correlationid}] CheckOutProjectCommand.Execute returned", correlationId);

                return true;
            }
            catch (Exception e)
            {
                // Failures are logged with the correlation id and rethrown, so a caller never gets
                // false from this command.
                Logger.Error(e, "[CorrelationId = {Correlationid}] CheckOutProjectCommand.Execute had this error", correlationId);

                throw;
            }
        }
    }
}
