// Stand-in for Serilog.Sinks.RollingFile.Extension (not served): WriteTo.SizeRollingFile, as
// 008 ZentaBexSdk calls it, writes to a file that rolls over when it reaches a size limit, through
// Serilog.Sinks.File.
using System;
using Serilog.Configuration;
using Serilog.Events;

namespace Serilog.Sinks.RollingFile.Extension
{
    public static class SizeRollingFileExtensions
    {
        public static LoggerConfiguration SizeRollingFile(this LoggerSinkConfiguration sinkConfiguration, string pathFormat,
            IFormatProvider formatProvider = null, LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose, string outputTemplate = null)
        {
            const string defaultOutputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}";
            return sinkConfiguration.File(pathFormat, restrictedToMinimumLevel, outputTemplate ?? defaultOutputTemplate, formatProvider,
                rollOnFileSizeLimit: true);
        }
    }
}
