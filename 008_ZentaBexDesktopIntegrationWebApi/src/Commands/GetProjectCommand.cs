/*
 * Loads one project by workspace and project id and returns the client's ProjectDto. Execute logs
 * both ids at start, awaits the client, then logs only the returned ProjectId. Any exception,
 * including one from reading that id, is logged with the correlation id and rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    /// <summary>
    /// Both ids are sent to the client as given; nothing here checks their values.
    /// </summary>
    public class GetProjectCommandArgs : CommandArgs
    {
        public int WorkspaceId { get; set; }
        public int ProjectId { get; set; }
    }

    public class GetProjectCommand : ZentaBexWebApiCommand<ProjectDto>
    {
        private readonly GetProjectCommandArgs _args;

        public GetProjectCommand(GetProjectCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<ProjectDto> Execute(CancellationToken cts = default)
        {
            Logger.Information("[CorrelationId = {Correlationid}] GetProjectCommand.Execute started with workspaceId {WorkspaceId}, projectId {ProjectId}",
                _args.CorrelationId, _args.WorkspaceId, _args.ProjectId);

            try
            {
                var result = await this.ZentaBexWebApiClient.GetProject(_args.CorrelationId, _args.WorkspaceId, _args.ProjectId, cts);

                // Needs a non-null result: with null, reading ProjectId throws inside the try and
                // ends up in the catch below.
                Logger.Information("[CorrelationId = {Correlationid}] GetProjectCommand.Execute returned projectId {ProjectId}",
                    _args.CorrelationId, result.ProjectId);

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {Correlationid}] GetProjectCommand.Execute had this error",
                    _args.CorrelationId);
                throw;
            }
        }
    }
}
