/*
 * Checks through the Web API client whether a project described by a ProjectUniquenessDto is
 * unique in a workspace. Execute logs the start and the result under the args' correlation id and
 * hands the DTO to the client as it is, with no local validation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class CheckProjectUniquenessCommandArgs : CommandArgs
    {
        public int WorkspaceId { get; set; }
        public ProjectUniquenessDto ProjectUniqueness { get; set; }
    }

    public class CheckProjectUniquenessCommand : ZentaBexWebApiCommand<bool>
    {
        private readonly CheckProjectUniquenessCommandArgs _args;

        public CheckProjectUniquenessCommand(CheckProjectUniquenessCommandArgs args,
            ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient) : base(logger,
            zentaBexWebApiClient)
        {
            _args = args;
        }

        /// <summary>
        /// The args fields are read on each run, so a change to the same args object before a retry
        /// is picked up by the next attempt.
        /// </summary>
        public override async Task<bool> Execute(CancellationToken cts = default)
        {
            var correlationId = _args.CorrelationId;

            Logger.Information("[CorrelationId = {CorrelationId}] CheckProjectUniquenessCommand.Execute started with workspaceId {WorkspaceId}", correlationId, _args.WorkspaceId);

            try
            {
                var result = await ZentaBexWebApiClient.CheckProjectUniqueness(correlationId, _args.WorkspaceId, _args.ProjectUniqueness, cts);

                Logger.Information("[CorrelationId = {CorrelationId}] CheckProjectUniquenessCommand.Execute returned {Result}", correlationId, result);

                return result;
            }
            catch (Exception e)
            {
                Logger.Error(e, "[CorrelationId = {CorrelationId}] CheckProjectUniquenessCommand.Execute had this error", correlationId);

                // The bare throw keeps the exception type and stack trace intact for an outer
                // policy.
                throw;
            }
        }
    }
}
