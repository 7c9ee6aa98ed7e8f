using System;
using System.IO;

namespace Solrotec.LossReserving.UI.Tests
{
    /// <summary>
    /// A temporary configuration folder (XDG_CONFIG_HOME, read by Utilities.ConfigurationDir) and
    /// local application data folder (XDG_DATA_HOME, the recent lists), set before either is read.
    /// </summary>
    internal static class TestFolders
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "lossreserving-ui-tests-" + Guid.NewGuid().ToString("N"));

        static TestFolders()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("APPDATA", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
        }

        public static void Init()
        {
        }
    }
}
