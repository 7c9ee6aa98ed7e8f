/*
 * Creates a project from a ProjectDto through the client and returns the integer the client gives
 * back. The start and error lines use Serilog templates with a CorrelationId property. The result
 * line is an interpolated string, so there the id and result appear only inside the message text,
 * not as separate properties. Exceptions are logged and rethrown unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class CreateProjectCommandArgs : CommandArgs
    {
        public ProjectDto ProjectDto { get; set; }
    }

    public class CreateProjectCommand : ZentaBexWebApiCommand<int>
    {
        private readonly CreateProjectCommandArgs _args;

        public CreateProjectCommand(CreateProjectCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<int> Execute(CancellationToken cts = default)
        {
            Logger.Information("[CorrelationId = {Correlationid}] CreateProjectCommand.Execute started",
                _args.CorrelationId);

            try
            {
                // ProjectDto goes to the client without a null check here.
                var result = await this.ZentaBexWebApiClient.CreateProject(_args.CorrelationId, _args.ProjectDto , cts);

                Logger.Information($"[CorrelationId = {_args.CorrelationId}] {nameof(CreateProjectCommand)}.Execute returned {result}");
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {Correlationid}] CreateProjectCommand.Execute had this error",
                    _args.CorrelationId);
                throw;
            }
        }
    }
}
