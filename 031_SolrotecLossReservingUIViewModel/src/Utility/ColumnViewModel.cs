/*
 * Holds the settings a WPF view binds to for one imported column: its name, position, selection,
 * column type, cumulative flag and, for date columns, a format, delimiter and period unit. Each
 * value lives in a dependency property, so bindings see changes without extra notification code.
 * Changing IsSelected raises IsSelectedChanged, and changing ColumnType recomputes IsDateField.
 * The format, delimiter and period choices come from fixed lists, and each new column starts on
 * the first delimiter and the first period.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Utility
{
    using Solrotec.LossReserving.UI.Common;
    using Solrotec.Data.Interfaces;
    using System;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Supplies the configuration for columns
    /// </summary>
    public class ColumnViewModel : DependencyObject
    {
        /// <summary>
        /// Starts each column on Month and "/", the first entries of the static lists. Those lists
        /// exist before any instance, so First() always finds an item. As a DependencyObject, the
        /// instance is tied to the thread that creates it.
        /// </summary>
        public ColumnViewModel(string name, int index)
        {
            DisplayName = name;
            Index = index;
            Period = _periods.First();
            Delimiter = _delimeters.First();
        }

        /// <summary>
        /// Shared by every column: Periods hands out this same array, so a selected Period is one
        /// of these instances and can be matched by reference.
        /// </summary>
        static readonly DataDisplay<DatePeriodUnit>[] _periods = new[]
        {
            new DataDisplay<DatePeriodUnit>() { Data = DatePeriodUnit.Month, Display = "Month" },
            new DataDisplay<DatePeriodUnit>() { Data = DatePeriodUnit.Quarter, Display = "Quarter" },
            new DataDisplay<DatePeriodUnit>() { Data = DatePeriodUnit.HalfYear, Display = "Half Year" },
            new DataDisplay<DatePeriodUnit>() { Data = DatePeriodUnit.Year, Display = "Year" },
        };

        /// <summary>
        /// Builds a new array on each read. "m/y" matches the default value registered for Format.
        /// </summary>
        public string[] Formats { get { return new[] { "m/y", "m/d/y" }; } }
        public DataDisplay<DatePeriodUnit>[] Periods { get { return _periods; } }

        /// <summary>
        /// Shared by all instances in the same way as _periods, and Delimiters exposes this array.
        /// </summary>
        static readonly DataDisplay<string>[] _delimeters = new[]
        {
            new DataDisplay<string>() { Data = "/", Display = "/ (slash)" },
            new DataDisplay<string>() { Data = ".", Display = ". (period)" },
            new DataDisplay<string>() { Data = "-", Display = "- (dash)" },
        };
        public DataDisplay<string>[] Delimiters { get { return _delimeters; } }

        //Initial state of IsSelected = false
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register("DisplayName", typeof(string), typeof(ColumnViewModel), new PropertyMetadata(string.Empty));

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.Register("Index", typeof(int), typeof(ColumnViewModel), new PropertyMetadata(0));

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        /// <summary>
        /// The change callback only runs when the effective value actually changes, so setting
        /// IsSelected to its current value raises no event.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
             DependencyProperty.Register("IsSelected", typeof(bool), typeof(ColumnViewModel), new PropertyMetadata(false, OnIsSelectedChanged));

        public event EventHandler IsSelectedChanged;
        /// <summary>
        /// WPF calls this static callback with the owning object; it forwards to the instance
        /// method so subclasses can override the reaction.
        /// </summary>
        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColumnViewModel controller = (ColumnViewModel)d;
            controller.OnIsSelectedChanged(e);
        }

        /// <summary>
        /// Raises the plain event with empty EventArgs; listeners read the new state from
        /// IsSelected.
        /// </summary>
        protected virtual void OnIsSelectedChanged(DependencyPropertyChangedEventArgs e)
        {
            if (this.IsSelectedChanged != null)
                this.IsSelectedChanged(this, new EventArgs());
        }

        /// <summary>
        /// Defaults to None, which leaves IsDateField false until a date type is chosen.
        /// </summary>
        public static readonly DependencyProperty ColumnTypeProperty =
           DependencyProperty.Register("ColumnType", typeof(ColumnTypeEnum), typeof(ColumnViewModel), new PropertyMetadata(ColumnTypeEnum.None, OnColumnTypeChanged));

        public ColumnTypeEnum ColumnType
        {
            get { return (ColumnTypeEnum)GetValue(ColumnTypeProperty); }
            set { SetValue(ColumnTypeProperty, value); }
        }

        private static void OnColumnTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColumnViewModel controller = (ColumnViewModel)d;
            controller.OnColumnTypeChanged(e);
        }

        /// <summary>
        /// Recomputes IsDateField on every type change. A value set directly on IsDateField lasts
        /// only until the next ColumnType change. For example, switching from ExposureDate to None
        /// sets it back to false.
        /// </summary>
        protected virtual void OnColumnTypeChanged(DependencyPropertyChangedEventArgs e)
        {
            var ct = (ColumnTypeEnum)e.NewValue;

            this.IsDateField = ct == ColumnTypeEnum.DevelopmentDate
                || ct == ColumnTypeEnum.ExposureDate;
        }

        public static readonly DependencyProperty IsCumulativeProperty =
            DependencyProperty.Register("IsCumulative", typeof(bool), typeof(ColumnViewModel), new PropertyMetadata(false));

        public bool IsCumulative
        {
            get { return (bool)GetValue(IsCumulativeProperty); }
            set { SetValue(IsCumulativeProperty, value); }
        }

        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register("Format", typeof(string), typeof(ColumnViewModel), new PropertyMetadata("m/y", OnFormatChanged));

        public string Format
        {
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColumnViewModel controller = (ColumnViewModel)d;
            controller.OnFormatChanged(e);
        }

        /// <summary>
        /// Empty hook, called on each Format change; subclasses may override it.
        /// </summary>
        protected virtual void OnFormatChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty IsDateFieldProperty =
            DependencyProperty.Register("IsDateField", typeof(bool), typeof(ColumnViewModel), new PropertyMetadata(false));

        public bool IsDateField
        {
            get { return (bool)GetValue(IsDateFieldProperty); }
            set { SetValue(IsDateFieldProperty, value); }
        }
       
        /// <summary>
        /// Registered with a null default, but the constructor always assigns the first delimiter.
        /// </summary>
        public static readonly DependencyProperty DelimiterProperty =
            DependencyProperty.Register("Delimiter", typeof(DataDisplay<string>), typeof(ColumnViewModel), new PropertyMetadata(null));

        public DataDisplay<string> Delimiter
        {
            get { return (DataDisplay<string>)GetValue(DelimiterProperty); }
            set { SetValue(DelimiterProperty, value); }
        }

        public static readonly DependencyProperty PeriodProperty =
            DependencyProperty.Register("Period", typeof(DataDisplay<DatePeriodUnit>), typeof(ColumnViewModel), new PropertyMetadata(null));

        public DataDisplay<DatePeriodUnit> Period
        {
            get { return (DataDisplay<DatePeriodUnit>)GetValue(PeriodProperty); }
            set { SetValue(PeriodProperty, value); }
        }
    }

}
