/*
 * Keeps one shared instance whose Load fetches the shared Defaults object and calls LoadDefaults
 * on it with the callback, resolved at run time through dynamic. Load returns true when that call
 * completes, and false after passing any exception to ErrorHandler.Report.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using Belnevan.Client.BIL.BusinessLogic.DataObjects;
using Belnevan.Client.Common;

namespace Belnevan.Client.BIL.BusinessLogic
{
    public class SystemDefaults
    {

        private static readonly SystemDefaults _instance = new SystemDefaults();
        public static SystemDefaults Instance => _instance;

        public Defaults AllDefaults { get; private set; }

        public SystemDefaults()
        {
        }

        public bool Load(object StartupCallback)
        {
            try
            {
                AllDefaults = Defaults.Instance;
                ((dynamic)AllDefaults).LoadDefaults(StartupCallback);
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.Report($"Failed to load WORLD", e);
            }
            return false;
        }
    }
}
