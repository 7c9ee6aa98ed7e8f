/*
 * Returns the names of all PdfSharp PageSize enum values as strings, in enum value order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.Views.Printing.PrintingHelper
{
    using PdfSharp;
    using System.Windows;
    using System.Windows.Controls;

    public static class PdfPageSizesHelper
    {
        #region Public

        public static List<string> GetPdfPageSizesList()
        {
            return Enum.GetValues(typeof(PageSize))
                    .Cast<object>().Select(v => v.ToString()).ToList();
        }

        #endregion // Public
    }
}
