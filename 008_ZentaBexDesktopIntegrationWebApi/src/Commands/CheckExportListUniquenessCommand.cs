/*
 * Wraps one Web API client call that checks whether an export list is unique in a workspace. The
 * args object supplies the correlation id, the workspace id and the uniqueness DTO, and the base
 * class supplies the logger and client. The command runs through Execute directly, or through
 * ExecuteWithPolicy on the base class.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class CheckExportListUniquenessCommandArgs : CommandArgs
    {
        public int WorkspaceId { get; set; }
        public ExportListUniquenessDto ExportListUniqueness { get; set; }
    }

    public class
        CheckExportListUniquenessCommand : ZentaBexWebApiCommand<bool>
    {
        private readonly CheckExportListUniquenessCommandArgs _args;

        public CheckExportListUniquenessCommand(CheckExportListUniquenessCommandArgs args,
            ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient) : base(logger,
            zentaBexWebApiClient)
        {
            _args = args;
        }

        /// <summary>
        /// The correlation id is read and the start is logged before the try block, so a null args
        /// object throws here without reaching the error log.
        /// </summary>
        public override async Task<bool> Execute(CancellationToken cts = default)
        {
            var correlationId = _args.CorrelationId;

            Logger.Information("[CorrelationId = {CorrelationId}] CheckExportListUniquenessCommand.Execute started with workspaceId {WorkspaceId}", correlationId, _args.WorkspaceId);

            try
            {
                // The client's bool is logged and returned unchanged, and the DTO is sent without
                // any local check.
                var result = await ZentaBexWebApiClient.CheckExportListUniqueness(correlationId, _args.WorkspaceId, _args.ExportListUniqueness, cts);

                Logger.Information("[CorrelationId = {CorrelationId}] CheckExportListUniquenessCommand.Execute returned {Result}", correlationId, result);

                return result;
            }
            catch (Exception e)
            {
                Logger.Error(e, "[CorrelationId = {CorrelationId}] CheckExportListUniquenessCommand.Execute had this error", correlationId);

                // A bare throw keeps the original exception and stack trace, so an outer retry
                // policy can still match an ApiException status code.
                throw;
            }
        }
    }
}
