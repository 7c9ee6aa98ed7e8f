/*
 * Converts AgeIncrementEnum values to display words and back through a fixed pair of lookup
 * tables. One shared converter is exposed through the static Instance property, which the static
 * constructor sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Prirebex.Model.ReservePro;

namespace Solrotec.LossReserving.UI.Views.Converters
{
    public class DevPeriodToStringConverter : IValueConverter
    {
        
        #region IValueConverter Members

        static Dictionary<AgeIncrementEnum,string> Map = new Dictionary<AgeIncrementEnum, string>()            
        {
            {AgeIncrementEnum.Month,"Month"},
            {AgeIncrementEnum.Quarter,"Quarter"},
            {AgeIncrementEnum.Half_Year,"Half Year"},
            {AgeIncrementEnum.Year,"Year"}
        };

        /// <summary>
        /// Built from Map at type initialization, so it must be declared after Map, and every
        /// display word must be unique or ToDictionary throws.
        /// </summary>
        static Dictionary<string,AgeIncrementEnum> ReverseMap = Map.ToDictionary(i => i.Value, i=>i.Key);

        public static DevPeriodToStringConverter Instance { get; private set; }
        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(!(value is AgeIncrementEnum)) return DependencyProperty.UnsetValue;
            
            var incrValue = (AgeIncrementEnum) value;

            var displayString = string.Empty;

            // Enum values missing from Map, including undefined numbers cast to the enum, yield
            // UnsetValue.
            if (Map.TryGetValue(incrValue, out displayString)) return displayString;

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return DependencyProperty.UnsetValue;

            var strValue = value.ToString();

            var incrValue = AgeIncrementEnum.Month;

            // The lookup is exact and case-sensitive: "Half Year" gives Half_Year, while "half
            // year" or "Half_Year" gives UnsetValue.
            if (ReverseMap.TryGetValue(strValue, out incrValue)) return incrValue;

            return DependencyProperty.UnsetValue;
        }

        #endregion

        static DevPeriodToStringConverter()
        {
            Instance = new DevPeriodToStringConverter();
        }
    }
}
