/*
 * Turns a ValueShape into its display name and back. Convert takes the shape directly when the
 * bound value is one. Otherwise it reads the shape from the property named by the converter
 * parameter. ConvertBack looks the name up in a reverse table, and one shared instance serves both
 * markup use and the static Instance property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.Views.Converters
{
    public class TableShapeTextConverter : MarkupExtension, IValueConverter
    {
        #region IValueConverter Members

        static Dictionary<ValueShape, string> Map = new Dictionary<ValueShape, string>()            
        {
            {ValueShape.Column,"Column"},
            {ValueShape.Triangle,"Triangle"},
            {ValueShape.Row,"Row"},
            {ValueShape.Scalar,"Scalar"},      
            {ValueShape.Matrix,"Matrix"},
            {ValueShape.TriangleIndex,"Triangle Index"},
            { ValueShape.Formula,"Formula-driven Assumption"}
        };

        /// <summary>
        /// Display names must stay unique, since ToDictionary throws on a duplicate key during type
        /// initialization.
        /// </summary>
        static Dictionary<string, ValueShape> ReverseMap = Map.ToDictionary(i => i.Value, i => i.Key);

        public static TableShapeTextConverter Instance { get; private set; }

        static TableShapeTextConverter()
        {
            Instance = new TableShapeTextConverter();
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The as-cast yields null for anything that is not a boxed ValueShape, which sends the
            // value to the property lookup.
            ValueShape? valueShape = value as ValueShape? ?? TryGetProperty(value, parameter as string);

            if (!valueShape.HasValue)
                return DependencyProperty.UnsetValue;

            string strValue;
            if (!Map.TryGetValue(valueShape.Value, out strValue))
            {
                // A shape missing from Map shows its enum member name instead of UnsetValue, but
                // ConvertBack does not recognise such names and returns UnsetValue for them.
                return valueShape.Value.ToString();
            }
            return strValue;
        }

        private ValueShape? TryGetProperty(object value, string propertyName)
        {
            if (value == null || propertyName == null) 
                return null;

            var properties = TypeDescriptor.GetProperties(value);
            // TypeDescriptor reads the property by name at run time, and the as-cast gives null if
            // it holds anything but a ValueShape.
            return properties[propertyName].GetValue(value) as ValueShape?;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return DependencyProperty.UnsetValue;

            var strValue = value.ToString();

            ValueShape valueShape;

            if (!ReverseMap.TryGetValue(strValue, out valueShape))
            {
                return DependencyProperty.UnsetValue;
            }

            return valueShape;
        }

        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }
    }
}
