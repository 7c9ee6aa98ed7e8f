/*
 * Turns a sequence of nodes into breadcrumb text by joining the ToString of each node whose
 * DisplayInBreadCrumbs is true with " > ". Nodes A, hidden B and C give "A > C", and null,
 * non-sequence or empty input gives an empty string. ConvertBack throws, so bindings must be
 * one-way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI
{
    public class NodePathConverter : IValueConverter
    {

        public NodePathConverter()
        {

        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var data = value as IEnumerable<Common.Node>;

            if (data != null && data.Count() > 0)
            {
                return string.Join(" > ", data.Where(n => n.DisplayInBreadCrumbs));
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
