using System;
using System.IO;
using System.Reflection;

namespace Belnevan.Client.Common
{
    public class Version
    {
        public static string GetExeVersion()
        {
            // GetEntryAssembly is null when there is no managed entry point, for example when
            // hosted from unmanaged code.
            var assembly = System.Reflection.Assembly.GetEntryAssembly();

            if (assembly == null)
            {
                return "[UNKNOWN]";
            }

            // FileVersion comes from the file's version resource and can be null when that
            // resource lacks it.
            var fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
            return fvi.FileVersion;
        }

        public static string GetAriusBusinessVersion()
        {
            var assembly = System.Reflection.Assembly.GetEntryAssembly();
            if (assembly == null)
            {
                // Falls back to this library's assembly when there is no entry assembly.
                assembly = System.Reflection.Assembly.GetExecutingAssembly();
                if (assembly == null)
                {
                    return "10000";
                }
            }

            // A missing attribute yields "[UNKNOWN]", and that text then also appears in
            // GetVersion and GetUserAgent.
            var version = assembly.GetCustomAttribute<AriusBusinessVersionAttribute>();
            if (version == null)
            {
                return "[UNKNOWN]";
            }

            return version.Version;
        }

        /// <summary>
        /// Returns a version number for the API.
        /// Note: this needs to be manually updated anytime the API version changes.
        /// Current API version starts at 2023a and increments by one letter variable in sequence.
        /// This is the only indicator of API version change, as the API is its own isolated build entity.
        /// </summary>
        public static string GetAriusBusinessVersionForAPI()
        {
            return "2023b - API";
        }

        public static string GetVersion()
        {
            string RTFFile = Utilities.GetRunDirectory(true) + @"ConfigurationData\version.rtf";

            if(!File.Exists(RTFFile))
            {
                return "Not Available";

            }

            string tempContractVersion = File.ReadAllText(RTFFile);

            // Every _NOVUSVERSION_ placeholder in the file text is replaced with the business
            // version.
            return tempContractVersion.Replace("_NOVUSVERSION_", GetAriusBusinessVersion());
        }

        /// <summary>
        /// Returns "AriusDesktop/{version}" for the User-Agent header
        /// </summary>
        public static string GetUserAgent()
        {
            var version = GetAriusBusinessVersion();
            // Example: "AriusDesktop/[UNKNOWN]" when the version attribute is absent.
            return "AriusDesktop/" + version;
        }
    }
}
