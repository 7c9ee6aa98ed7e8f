/*
 * Posts dimension values for one segment of a project in a workspace and returns the client's
 * boolean result. Execute follows the log, await, log, return sequence. It logs and rethrows any
 * exception, so the caller decides how to handle it. Its log lines carry the text
 * CreateSegmentDimensionsCommandArgs.Execute, which is what a log search for this command must
 * match.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class CreateSegmentDimensionsCommandArgs : CommandArgs
    {
        public int WorkspaceId { get; set; }
        public int ProjectId { get; set; }
        public int SegmentId { get; set; }
        /// <summary>
        /// Dimension values sent as the request data; the three ids above select the workspace,
        /// project and segment they belong to.
        /// </summary>
        public DimensionValuesDto Data { get; set; }
    }

    public class CreateSegmentDimensionsCommand : ZentaBexWebApiCommand<bool>
    {
        private readonly CreateSegmentDimensionsCommandArgs _args;

        public CreateSegmentDimensionsCommand(CreateSegmentDimensionsCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<bool> Execute(CancellationToken cts = default)
        {
            Logger.Information("[CorrelationId = {Correlationid}] CreateSegmentDimensionsCommandArgs.Execute started",
                _args.CorrelationId);

            try
            {
                var result = await this.ZentaBexWebApiClient.CreateProjectSegmentDimensions(_args.CorrelationId,
                    _args.WorkspaceId, _args.ProjectId, _args.SegmentId, _args.Data, cts);

                Logger.Information("[CorrelationId = {Correlationid}] CreateSegmentDimensionsCommandArgs.Execute returned {Result}",
                    _args.CorrelationId, result);

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {Correlationid}] CreateSegmentDimensionsCommandArgs.Execute had this error",
                    _args.CorrelationId);
                throw;
            }
        }
    }
}
