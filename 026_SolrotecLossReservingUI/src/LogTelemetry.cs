using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Belnevan.Client.Common;
using Solrotec.LossReserving.UI.Infrastructure;

namespace Solrotec.LossReserving.UI
{
    /// <summary>
    /// The program's telemetry: each event and exception goes to 010's log at once, with the
    /// properties set at that time, so Flush has nothing left to send.
    /// </summary>
    [Export(typeof(ITelemetry))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LogTelemetry : ITelemetry
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

        public void TrackEvent(string evt)
        {
            ErrorHandler.Log("Telemetry event " + evt + Properties(), nameof(TrackEvent));
        }

        public void TrackException(Exception ex)
        {
            ErrorHandler.Log("Telemetry exception" + Properties(), ex, nameof(TrackException));
        }

        public void Flush()
        {
        }

        public void SetTelemetryProperty(string key, string value)
        {
            lock (_properties)
                _properties[key] = value;
        }

        public void RemoveTelemetryProperty(string key)
        {
            lock (_properties)
                _properties.Remove(key);
        }

        private string Properties()
        {
            lock (_properties)
                return string.Concat(_properties.Select(p => " [" + p.Key + "=" + p.Value + "]"));
        }
    }
}
