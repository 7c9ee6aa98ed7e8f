/*
 * Estimates a ListView column width in pixels from the longest item name: its character count,
 * floored at 20, times 6.05.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Dialogs;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using static Solrotec.LossReserving.UI.ViewModel.VM.FormulaBuilderVM;

namespace Solrotec.LossReserving.UI.Views
{
    public static class CommonCode
    {
        const int _MIMIMUMSIZE = 20;
        /// <summary>
        /// The pixel width allowed per character of name.
        /// </summary>
        public const double MULTIPLIER = 6.05;

        public enum NameTypes
        {
            FormulaListItem,
            RPListItemVM
        }
        public static double ReturnMaxNamePixils(ListView lvw, NameTypes enu)
        {
            int intMaxNameLength =_MIMIMUMSIZE;  //CONST
            switch (enu)
            {
                case NameTypes.FormulaListItem:
                    // The typed range variable casts every item, so items of another type throw
                    // InvalidCastException, and an empty list falls back to 20.
                    intMaxNameLength = (from l in (from FormulaListItem l in lvw.Items select l).ToList() orderby l.Name.Length descending select l).FirstOrDefault()?.Name.Length ?? _MIMIMUMSIZE;
                    break;
                case NameTypes.RPListItemVM:
                    intMaxNameLength = (from l in (from RPListItemVM l in lvw.Items select l).ToList() orderby l.Name.Length descending select l).FirstOrDefault()?.Name.Length ?? _MIMIMUMSIZE;
                    break;
            }
            // Example: a longest name of 8 characters is raised to 20, giving 121 pixels, while 30
            // characters gives 181.5.
            if (intMaxNameLength < _MIMIMUMSIZE)
            {
                intMaxNameLength = _MIMIMUMSIZE;  //CONST
            }

            return (Convert.ToDouble(intMaxNameLength))*MULTIPLIER;
        }
    }
}
