/*
 * Updates a project from a ProjectDto through the client and returns the integer result. Every log
 * line here is an interpolated string, so the correlation id, project id and result are baked into
 * the message text rather than kept as separate Serilog properties.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class UpdateProjectCommandArgs : CommandArgs
    {
        public ProjectDto ProjectDto { get; set; }
    }

    public class UpdateProjectCommand : ZentaBexWebApiCommand<int>
    {
        private readonly UpdateProjectCommandArgs _args;

        public UpdateProjectCommand(UpdateProjectCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<int> Execute(CancellationToken cts = default)
        {
            // ProjectDto must be non-null. Its ProjectId is read before the try, so a null throws
            // here without the error log entry.
            Logger.Information($"[CorrelationId = {_args.CorrelationId}] {nameof(UpdateProjectCommand)}.Execute started with projectId {_args.ProjectDto.ProjectId}");

            try
            {
                var result = await this.ZentaBexWebApiClient.UpdateProject(_args.CorrelationId, _args.ProjectDto, cts);

                Logger.Information($"[CorrelationId = {_args.CorrelationId}] {nameof(UpdateProjectCommand)}.Execute returned {result}");
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"[CorrelationId = {_args.CorrelationId}] {nameof(UpdateProjectCommand)}.Execute had this error");
                throw;
            }
        }
    }
}
