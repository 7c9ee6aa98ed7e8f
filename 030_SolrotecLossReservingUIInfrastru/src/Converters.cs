/*
 * WPF binding helpers for the views: value and multi-value converters, image-loading markup
 * extensions, a binding that fixes its culture when it is built, and an attached property that
 * opens a dialog window on click. Most types derive from MarkupExtension, so XAML can use them
 * inline without declaring a resource, and several return a lazily created shared instance from
 * ProvideValue. On input they cannot handle, the converters usually return
 * DependencyProperty.UnsetValue, so the target falls back, or Binding.DoNothing, so the other side
 * keeps its value. MultiBoolOrConverter reuses the expected-value array that MultiBoolConverter
 * parses whenever its Values property changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using Prirebex.Model;
using Solrotec.LossReserving.UI.Common;
using Belnevan.Client.Common;
using Belnevan.Common;


namespace Solrotec.LossReserving.UI.Infrastructure
{
    /// <summary>
    /// Passes values to the target unchanged and clamps them on the way back to the source, which
    /// makes it suitable for an editable integer box with fixed bounds.
    /// </summary>
    public class IntRangeConverter : IValueConverter
    {
        public string Range { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Range is parsed on every call, so "1-10" gives [1, 10]; values[0] is the lower bound
            // and values[1] the upper bound.
            var values = Range.Split('-').Select(int.Parse).ToArray();
            int val;
            
            // Text that is not an integer leaves val at 0, which is then clamped, so "abc" with
            // Range "1-10" writes back 1 and "15" writes back 10.
            int.TryParse(value.ToString(), out val);

            if (val < values[0])
                val = values[0];
            if (val > values[1])
                val = values[1];
            
            return val;
        }
    }
    /// <summary>
    /// Converter for the property grid to remove NaN values
    /// </summary>
    public class ExtDoubleConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Created on first use and then shared by every XAML use of the extension.
        /// </summary>
        private static ExtDoubleConverter _instance;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new ExtDoubleConverter());
        }

        /// <summary>
        /// A property that accepts x________x is unsafe with respect to NaN inputs to set 
        /// the underlying target property, and so a special converter must be used to prohibit 
        /// NaN from being entered by the user.
        /// </summary>
        private static readonly ExtendedDoubleConverter converter = new ExtendedDoubleConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter serves as the numeric format, such as "N2"; with no parameter, "N"
            // gives group separators and the culture's default number of decimals.
            string format = (parameter as string) ?? "N";
            double? doubleValue = value as double?;

            if (doubleValue == null)
            {
                // For a value that is not a double, the parameter is passed to GetPropertyValue
                // instead, and when that yields a double the format falls back to "N" because the
                // parameter was not meant as a format.
                doubleValue = value.GetPropertyValue<double>(parameter as string);
                if (doubleValue != null)
                    format = "N";
            }

            // NaN shows as an empty box, and ConvertBack turns a blank box back into NaN, so the
            // round trip keeps NaN.
            if (doubleValue != null && double.IsNaN(doubleValue.Value))
                return string.Empty;

            // For string targets a value that is not a double at this point shows as an empty
            // box.
            return (targetType == null || targetType == typeof(string))
                ? (doubleValue?.ToString(format, CultureInfo.CurrentCulture) ?? string.Empty)
                : converter.ConvertTo(null, culture, doubleValue ?? value, targetType ?? typeof(string));
        }

        /// <summary>
        /// Null, DBNull or blank text becomes NaN, a boxed double passes through, and other values
        /// are parsed by ExtendedDoubleConverter with the binding culture. Any exception returns
        /// Binding.DoNothing, so the source keeps its last valid value instead of receiving bad
        /// input.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == DBNull.Value || value == null)
                    return double.NaN;

                var nullableValue = value as double?;
                if (nullableValue != null)
                    return nullableValue.Value;

                if (string.IsNullOrWhiteSpace(value.ToString()))
                    return double.NaN;

                return converter.ConvertFrom(null, culture, value);
            }
            catch (Exception)
            {
                return Binding.DoNothing;
            }
        }
    }
    
    /// <summary>
    /// Converter that checks whether an array of bound booleans matches the expected values
    /// </summary>
    public class MultiBoolConverter : DependencyObject, IMultiValueConverter
    {
        #region Dependency Properties

        /// <summary>
        /// A dependency property so that the expected pattern can be set or bound in XAML; every
        /// change reparses it into _values.
        /// </summary>
        public static readonly DependencyProperty ValuesProperty =
            DependencyProperty.Register("Values", typeof (string), typeof (MultiBoolConverter),
                new PropertyMetadata(null, OnValuesChanged));

        #endregion

        /// <summary>
        /// Expected booleans by input position; stays null until Values is first set.
        /// </summary>
        protected bool[] _values;

        #region Values and Dependency Property methods

        public string Values
        {
            get { return (string) GetValue(ValuesProperty); }
            set { SetValue(ValuesProperty, value); }
        }

        private static void OnValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiBoolConverter) d).OnValuesChanged(e);
        }

        #endregion

        protected virtual void OnValuesChanged(DependencyPropertyChangedEventArgs e)
        {
            // Comma-separated text such as "true,false,true" becomes [true, false, true]; a part
            // that is not boolean text makes Convert.ToBoolean throw.
            _values = Values.Split(',').Select(System.Convert.ToBoolean).ToArray();
        }

        #region IMultiValueConverter Members

        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // OfType drops non-bool inputs before they are numbered, so positions count only
            // bools. Every remaining bool must equal the expected value at its position, and a
            // position past the end of _values, or any position when _values is null, expects
            // false. With Values "true,false", inputs [true, false, false] give true, [true, true]
            // give false, and no bool inputs give true.
            return values.OfType<bool>()
                .Zip(Enumerable.Range(0, int.MaxValue), (x, y) => Tuple.Create(x, y))
                .All(t => t.Item1 == (_values != null && _values.Length > t.Item2 && _values[t.Item2]));
        }

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
    
    public class MaxConverter : MarkupExtension, IMultiValueConverter
    {
        private static readonly MaxConverter instance = new MaxConverter();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return instance;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Cast<double> throws if any input is not a boxed double, such as an int or
                // UnsetValue while bindings are still resolving; that exception is handled below.
                // Appending double.MinValue keeps Max from throwing on empty input, so [3.0, 7.5]
                // gives 7.5 and [] gives double.MinValue.
                return values.Cast<double>().Concat(new[] { double.MinValue }).Max();
            }
            catch (Exception ex)
            {
                ErrorHandler.Log(ex.ToString(), "Convert");
                
                // After the failure is logged, UnsetValue lets the target use its fallback value.
                return DependencyProperty.UnsetValue;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    public class MultiBoolOrConverter : MultiBoolConverter, IMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // True when at least one bool input equals its expected value; non-bool inputs are
            // dropped before numbering. With Values "false,true", inputs [true, false] give false
            // and [false, false] give true; an empty input gives false.
            return values.OfType<bool>().Select((v, i) => (v == GetExpectedValue(i))).Any(v => v);
        }

        private bool GetExpectedValue(int i)
        {
            // Unlike the base class, a position without an expected value expects true here, so
            // with no Values set any true input satisfies the OR.
            return _values == null || i >= _values.Length || _values[i];
        }
    }

    public class BreadcrumbConverter : MarkupExtension, IMultiValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns itself rather than a shared instance, so each XAML use keeps its own
            // converter object.
            return this;
        }
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0) return string.Empty;
            

            // Null and blank entries are removed before joining, so ["Home", null, "Data"] gives
            // "Home > Data" and no separators are doubled.
            string[] localValues = values.Select(p => p != null ? p.ToString() : null)
                                   .Where(p => !String.IsNullOrWhiteSpace(p))
                                   .ToArray();

            if (values.Length == 0) return string.Empty;

            var separator = " > ";
            
            // A non-blank parameter replaces the default " > " separator.
            if (parameter != null && !String.IsNullOrWhiteSpace(parameter.ToString()))
                separator = parameter.ToString();

            return String.Join(separator, localValues);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Converts from an enumerable type to a boolean (and back!) by comparing the value to a specific expected value
    /// </summary>
    public class EnumBooleanConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Returns true when the bound enum equals the member named by the parameter, which fits
        /// radio-button groups. A missing parameter, or a value that is not a declared member of
        /// its type, such as an undeclared flags combination, returns UnsetValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valStr = parameter as string;
            if (valStr == null) return DependencyProperty.UnsetValue;

            if (!Enum.IsDefined(value.GetType(), value))
                return DependencyProperty.UnsetValue;

            // Enum.Parse throws when the parameter is not a member name of the value's enum type.
            var parameterValue = Enum.Parse(value.GetType(), valStr);
            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a checked state writes back, so the button being unchecked in a group does not
            // overwrite the value written by the one just checked.
            if (!(bool) value) return Binding.DoNothing;

            var valStr = parameter as string;
            if (valStr == null) return DependencyProperty.UnsetValue;

            // Parsed into targetType, the enum type of the source property.
            return Enum.Parse(targetType, valStr);
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
    /// <summary>
    /// Converts a bool value to one of two integers passed in as parameters
    /// </summary>
    public class IntegerSelector : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared empty result for a null parameter, so that case allocates nothing.
        /// </summary>
        private static readonly int[] empty = new int[0];
        private static IntegerSelector _instance;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new IntegerSelector());
        }

        /// <summary>
        /// Maps a bool or int onto a comma-separated list of integers in the parameter: a bool
        /// selects index 0 for false and 1 for true, and an int is used as the index. With
        /// parameter "10,20", true gives 20 and false gives 10, while an int of 5 gives 20 and -1
        /// gives 10 after clamping.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!IsTypeSupported(targetType))
                return DependencyProperty.UnsetValue;

            int[] selection = ParseParameter(parameter);
            // A parameter with no parsable integers returns UnsetValue.
            if (selection.Length == 0)
                return DependencyProperty.UnsetValue;

            
            bool? boolString = value as bool?;
            if (boolString != null)
                return Select(selection, boolString.Value ? 1 : 0);

            int? intString = value as int?;
            if (intString != null)
                return Select(selection, intString.Value);
            
            return DependencyProperty.UnsetValue;
        }

        private int Select(int[] selection, int index)
        {
            // Out-of-range indexes clamp to the first or last entry, so the list never has to
            // cover every index.
            if (index < 0)
                return selection[0];
            if (index >= selection.Length)
                return selection[selection.Length - 1];
            return selection[index];
        }

        private static bool IsTypeSupported(Type targetType)
        {
            // Type.GetTypeCode reports an enum's underlying type, so an int-based enum target also
            // passes; a null target type gives TypeCode.Empty and is rejected.
            return Type.GetTypeCode(targetType) == TypeCode.Int32;
        }
        private int[] ParseParameter(object parameter)
        {
            List<int> values = new List<int>();
            if (parameter == null)
                return empty;

            string[] parts = parameter.ToString().Split(',');
            foreach (string part in parts)
            {
                int val;
                // Parts that do not parse are skipped rather than kept as placeholders, so
                // "10,x,20" becomes [10, 20] and the later indexes shift down.
                if (Int32.TryParse(part, 
                                   System.Globalization.NumberStyles.Any, 
                                   System.Globalization.CultureInfo.CurrentCulture , 
                                   out val))
                    values.Add(val);
            }
            return values.ToArray();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: the source is never updated.
            return Binding.DoNothing;
        }
    }
    /// <summary>
    /// Converts a value to a Visibility value.
    /// Converts null or a value whose text is blank to Collapsed and everything else
    /// to Visible.
    /// </summary>
    public class ContentVisibilityConverter : MarkupExtension, IValueConverter
    {
        private static ContentVisibilityConverter _instance;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new ContentVisibilityConverter());
        }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Empty or whitespace-only text collapses the element, while a value such as 0 stays
            // visible because its text "0" is not blank.
            return value != null && !String.IsNullOrWhiteSpace(value.ToString()) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Converts from the range of 0->4 to 0->10 and back
    /// </summary>
    public class ZoomRangeConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Created on first use and shared by every XAML use of the extension.
        /// </summary>
        private static ZoomRangeConverter _instance;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new ZoomRangeConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only double targets, such as a slider value, are converted; anything else gets
            // UnsetValue.
            if (targetType != typeof(double))
                return DependencyProperty.UnsetValue;

            try
            {
                var doubleValue = System.Convert.ToDouble(value);

                // Piecewise linear: 0 to 1 maps onto 0 to 5, and 1 to 4 maps onto 5 to 10, so 0.5
                // gives 2.5, 1 gives 5, 2.5 gives 7.5 and 4 gives 10. Nothing clamps, so values
                // above 4 go past 10.
                return doubleValue <= 1.0 ? doubleValue*5.0 : (doubleValue - 1.0)/3.0*5.0 + 5.0;
            }
            catch (Exception)
            {
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof (double))
                return DependencyProperty.UnsetValue;
            
            try
            {
                var doubleValue = System.Convert.ToDouble(value);

                return doubleValue <= 5.0 ? doubleValue/5 : (doubleValue - 5.0)/5*3+1;
            }
            catch (Exception)
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }

    /// <summary>
    /// Converter that inverses a bool and converts it to a
    /// visibility value.  Defaults are false=Visible, true=Hidden.
    /// An optional param can change the value of true to something
    /// else (i.e. Collapsed)
    /// </summary>
    public class InvBoolVisibilityConverter : MarkupExtension, IValueConverter
    {
        private static InvBoolVisibilityConverter _instance;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new InvBoolVisibilityConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A non-bool value throws InvalidCastException here and shows the element. A null
                // value also shows the element.
                if (value == null || !(bool)value)
                    return Visibility.Visible;

                // The parameter is parsed case-insensitively, so "collapsed" works. If the text is
                // not a Visibility name, TryParse sets result to the default value, Visible.
                var result = Visibility.Hidden;
                if (parameter != null)
                    Enum.TryParse(parameter.ToString(), true, out result);
                return result;
            }
            catch (InvalidCastException)
            {
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Visibility) value == Visibility.Visible;
        }
    }
    /// <summary>
    /// Converter that creates a PropertyObject from an object
    /// </summary>
    public class PropertyObjectConverter : MarkupExtension, IValueConverter
    {
        private static PropertyObjectConverter _instance;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new PropertyObjectConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only targets that can hold a PropertyObject get a value; any other target, or a null
            // value, gets DoNothing and keeps its current content.
            if (!targetType.IsAssignableFrom(typeof (PropertyObject)))
                return Binding.DoNothing;

            // With no parameter the key is the empty string.
            var key = parameter == null ? string.Empty : parameter.ToString();

            if (value != null)
                return PropertyObject.GetInstance(value, key);

            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
    
    /// <summary>
    /// Implementing IUriContext lets the XAML parser set BaseUri to the location of the loading
    /// XAML, which is how a relative Source is resolved.
    /// </summary>
    public class IconExtension : MarkupExtension, IUriContext
    {
        string source;
        public Uri BaseUri { get; set; }
        public string Source
        {
            get { return source; }
            set
            {
                source = value;
            }
        }
        public int Size { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var uri = new Uri(Source, UriKind.RelativeOrAbsolute);
            // A relative Source is resolved inside the same package as the XAML: the package URI
            // comes from BaseUri, the part URI is resolved against the current part, and the two
            // are joined into a pack URI.
            if (!uri.IsAbsoluteUri && BaseUri != null && BaseUri.IsAbsoluteUri)
            {
                var pUri = PackUriHelper.GetPackageUri(BaseUri);
                var pUriRelative = PackUriHelper.ResolvePartUri(PackUriHelper.GetPartUri(BaseUri), uri);
                uri = PackUriHelper.Create(pUri, pUriRelative);
            }
            // DelayCreation defers decoding until a frame's data is actually used.
            BitmapDecoder bd = BitmapDecoder.Create(uri, BitmapCreateOptions.DelayCreation, BitmapCacheOption.Default);

            // Picks the widest frame that is no wider than Size, so frames 16, 32 and 48 with Size
            // 40 give 32.
            var frame = bd.Frames.OrderByDescending(f => f.Width).FirstOrDefault(f => f.Width <= Size);
            
            // When no frame fits, including when Size is left at 0, the narrowest frame is used;
            // an image with no frames makes First throw.
            if (frame == null)
                frame = bd.Frames.OrderBy(f => f.Width).First();

            return frame;
        }

        public IconExtension(string source, int size)
        {
            Source = source;
            Size = size;
        }
        public IconExtension()
        {
        }
    }


    /// <summary>
    /// Converts an enum to its description text.
    /// Uses the DescriptionAttribute of the enum member when present,
    /// otherwise the value's text.
    /// </summary>
    public class EnumDescriptionConverter : IValueConverter
    {
        /// <summary>
        /// Convert enum value to its description
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only string targets are served, and a null value shows as empty text.
                if (targetType != typeof(string))
                    return DependencyProperty.UnsetValue;

                if (value is null)
                    return string.Empty;

                var t = value.GetType();
                if (t.IsEnum)
                {
                    // A flags combination or an undeclared number turns into text that names no
                    // field, such as "A, B" or "7", so it falls through to plain ToString.
                    FieldInfo fi = t.GetField(value.ToString());
                    if (fi != null)
                    {
                        object[] attrs = fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        if (attrs.Length > 0)
                            return ((DescriptionAttribute)attrs[0]).Description;
                    }
                }

                return value.ToString();
            }
            catch
            {
                // Any failure returns UnsetValue, so the target shows its fallback.
                return DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// Convert back this is not being implemented since control this is binded to should be read-only
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }   
    }

    public class ImageLookupExtension : MarkupExtension, IValueConverter
    {
        private static readonly ImageLookupExtension Instance = new ImageLookupExtension();

        public static BitmapImage GetImage(string objType)
        {
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary>
        /// The parameter must be a ResourceDictionary whose entries are Image elements keyed by the
        /// value's text; the entry's Source is returned. A missing key or a non-Image entry returns
        /// UnsetValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ResourceDictionary resources = parameter as ResourceDictionary;
            if (value == null || resources == null)
                return DependencyProperty.UnsetValue;

            Image image = resources[value.ToString()] as Image;
            return image != null ? image.Source : DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Binding expression that uses the UI thread culture, instead
    /// of the background one.
    /// </summary>
    public class CultureBinding:Binding
    {
        public CultureBinding()
        {
            // Both constructors set ConverterCulture, so every instance formats with the culture
            // of the thread that built it, which is the UI thread when XAML creates it.
            ConverterCulture = GetWritableCurrentCulture();
        }
        public CultureBinding(string path)
            :base(path)
        {
            ConverterCulture = GetWritableCurrentCulture();
        }

        /// <summary>
        /// A read-only culture is cloned into a writable copy and installed as the thread's
        /// culture, so later calls find it writable and return that same instance to the thread and
        /// to every binding.
        /// </summary>
        private CultureInfo GetWritableCurrentCulture()
        {
            var thread = Thread.CurrentThread;
            var cult = thread.CurrentCulture;
            if (!cult.IsReadOnly)
                return cult;
             
            cult = (CultureInfo)cult.Clone();
            thread.CurrentCulture = cult;
            return cult;
        }
    }

    public static class DialogManager
    {
        /// <summary>
        /// Attached property that holds a Window type; setting it on a button or menu item wires
        /// its Click to open that window modally.
        /// </summary>
        public static readonly DependencyProperty OnClickShowProperty = DependencyProperty.RegisterAttached(
            "OnClickShow",
            typeof(Type),
            typeof(DialogManager),
            new PropertyMetadata(OnOnClickShowChanged));


        public static void SetOnClickShow(DependencyObject o, Type value)
        {
            o.SetValue(OnClickShowProperty, value);
        }

        public static Type GetOnClickShow(DependencyObject o)
        {
            return (Type)o.GetValue(OnClickShowProperty);
        }

        private static void OnOnClickShowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // On every click, Global.HideStage runs first, then the factory built for the stored
            // type creates the window, and ShowDialog blocks until the window closes. Exceptions
            // are reported through ErrorHandler and not rethrown, so a failed open does not escape
            // the click handler.
            RoutedEventHandler handler = (s, args) =>
            {
                Global.HideStage();
                try
                {
                    FactoryBuilder.Generate<Func<Window>>((Type) e.NewValue).Invoke(). ShowDialog();
                }
                catch (Exception ex)
                {
                    ErrorHandler.Report(ex.Message, ex, ErrorHandler.ReportType.Error, null);
                }
            };

            // Only ButtonBase and MenuItem are wired; on any other element the value is stored but
            // has no effect.
            if (d is ButtonBase button)
                button.Click += handler;
            else if (d is MenuItem item)
                item.Click += handler;
        }
    }
}
