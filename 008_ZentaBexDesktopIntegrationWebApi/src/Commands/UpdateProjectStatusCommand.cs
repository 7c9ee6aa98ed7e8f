/*
 * Sends a new status string for a project in a workspace to the Web API client and returns the
 * client's bool. The start log names the workspace and the project but not the status value.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class UpdateProjectStatusCommandArgs : CommandArgs
    {
        public int WorkspaceId { get; set; }
        public int ProjectId { get; set; }
        public string Status { get; set; }
    }

    public class UpdateProjectStatusCommand : ZentaBexWebApiCommand<bool>
    {
        private readonly UpdateProjectStatusCommandArgs _args;

        public UpdateProjectStatusCommand(UpdateProjectStatusCommandArgs args,
            ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient) : base(logger,
            zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<bool> Execute(CancellationToken cts = default)
        {
            var correlationId = _args.CorrelationId;

            Logger.Information("[CorrelationId = {Correlationid}] UpdateProjectStatusCommand.Execute started with workspaceId {WorkspaceId}, projectId {ProjectId}", correlationId, _args.WorkspaceId, _args.ProjectId);

            try
            {
                // Status is not checked here for null or empty. It goes to the client as it
                // stands, together with both ids.
                var result = await ZentaBexWebApiClient.UpdateProjectStatus(correlationId, _args.WorkspaceId, _args.ProjectId, _args.Status, cts);

                Logger.Information("[CorrelationId = {Correlationid}] UpdateProjectStatusCommand.Execute returned {Result}", correlationId, result);

                return result;
            }
            catch (Exception e)
            {
                // Under a retry policy, this error log and rethrow run once for each failed
                // attempt.
                Logger.Error(e, "[CorrelationId = {Correlationid}] UpdateProjectStatusCommand.Execute had this error", correlationId);

                throw;
            }
        }
    }
}
