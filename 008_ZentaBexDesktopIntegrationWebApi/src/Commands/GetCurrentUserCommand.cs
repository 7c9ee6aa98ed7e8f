/*
 * Asks the client for the current user, taking no input beyond the correlation id, and returns the
 * CurrentUserDto. Only the returned UserId is logged, not the whole object.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    /// <summary>
    /// Adds nothing to CommandArgs; the correlation id is the only input.
    /// </summary>
    public class GetCurrentUserCommandArgs : CommandArgs
    {
    }

    public class GetCurrentUserCommand : ZentaBexWebApiCommand<CurrentUserDto>
    {
        private readonly GetCurrentUserCommandArgs _args;

        public GetCurrentUserCommand(GetCurrentUserCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<CurrentUserDto> Execute(CancellationToken cts = default)
        {
            Logger.Information("[CorrelationId = {Correlationid}] GetCurrentUserCommand.Execute started",
                _args.CorrelationId);

            try
            {
                var result = await this.ZentaBexWebApiClient.GetCurrentUser(_args.CorrelationId, cts);

                // Reading result.UserId needs a non-null result. A null would throw here inside
                // the try, so it is logged as an error and rethrown like a failed call.
                Logger.Information("[CorrelationId = {Correlationid}] GetCurrentUserCommand.Execute returned {UserId}",
                    _args.CorrelationId, result.UserId);

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {Correlationid}] GetCurrentUserCommand.Execute had this error",
                    _args.CorrelationId);
                throw;
            }
        }
    }
}
