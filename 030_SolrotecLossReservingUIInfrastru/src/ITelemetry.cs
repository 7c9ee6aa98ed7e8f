/*
 * Contract for sending named events and exceptions to telemetry, with keyed string properties and
 * explicit flushing.
 */
using System;

namespace Solrotec.LossReserving.UI.Infrastructure
{
    public interface ITelemetry
    {
        void TrackEvent(string evt);
        void TrackException(Exception ex);
        void Flush();

        void RemoveTelemetryProperty(string key);

        void SetTelemetryProperty(string key, string value);
    }
}
