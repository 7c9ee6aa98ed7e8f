/*
 * Supplies the correlation id each command logs and passes to the client.
 */
using System;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public abstract class CommandArgs
    {
        public Guid CorrelationId { get; set; }
    }
}
