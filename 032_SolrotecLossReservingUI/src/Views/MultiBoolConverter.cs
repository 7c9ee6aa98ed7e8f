/*
 * A multi-binding converter that returns true when the bool inputs match a comma-separated pattern
 * position by position. Setting Values parses the pattern into _values, e.g. "true,false" becomes
 * {true,false}. With that pattern, inputs [true,false] give true and [true,true] give false.
 * ConvertBack throws NotSupportedException.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Views
{
   public class MultiBoolConverter : DependencyObject, IMultiValueConverter
   {
      private bool[] _values;

      public string Values
      {
         get { return (string)GetValue(ValuesProperty); }
         set { SetValue(ValuesProperty, value); }
      }

      public static readonly DependencyProperty ValuesProperty =
         DependencyProperty.Register("Values", typeof(string),
         typeof(MultiBoolConverter), new PropertyMetadata(null, OnValuesChanged));

      private static void OnValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         ((MultiBoolConverter)d).OnValuesChanged(e);
      }

      protected virtual void OnValuesChanged(DependencyPropertyChangedEventArgs e)
      {
         // Each piece must parse as a boolean such as "true" or "False"; other text makes
         // System.Convert.ToBoolean throw FormatException.
         _values = Values.Split(',').Select(System.Convert.ToBoolean).ToArray();
      }

      public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         // Non-bool inputs are dropped before indexing, so the index counts only bools; with no
         // bool inputs, All returns true.
         return values.OfType<bool>().Zip(Enumerable.Range(0, int.MaxValue), (x, y) => Tuple.Create(x, y)).All(t => t.Item1 == _values[t.Item2]);
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }
}
