/*
 * Extension methods that turn a bool into "Yes" or "No" text and read such text back.
 */
using Solrotec.LossReserving.UI.Common;
using System;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Converts to yes or no related to true or false
    /// </summary>
    public static class SpecialConversions
    {
        public static string ToYesOrNo(this bool value)
        {
            if (value == false)
            {
                return "No";
            }
            return "Yes";
        }

        public static bool FromYesOrNo(this string value)
        {
            // Case and surrounding spaces are ignored, so " yes " gives true. Any other text gives
            // false, and a null string throws on ToUpper.
            switch (value.ToUpper().Trim())
            {
                case "YES": return true;
                case "NO": return false;
                default: return false;
            }
        }
    }
}
