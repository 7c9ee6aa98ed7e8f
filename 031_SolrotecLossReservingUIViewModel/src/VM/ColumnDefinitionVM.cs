/*
 * Wraps one column definition of a method for WPF editing and converts it back to a model
 * definition. A constructor copies a model column into dependency properties, splitting its
 * statistics flags into three booleans. The OnPropertyChanged override turns every
 * dependency-property change into a PropertyChanged event and rebuilds the formula text whenever
 * the formula changes. GetDefinition and GetDefinitionWithoutMapping rebuild the model object,
 * optionally remapping column references in the formula. OnReferencedColumnNameChanged edits
 * tokens in the list in place and refreshes the text itself, because an in-place change to the
 * list raises no property change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.ComponentModel;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class ColumnDefinitionVM : DependencyObject, IDataErrorInfo, INotifyPropertyChanged, ICloneable,
        IColumnDataItem
    {
        /// <summary>
        /// Shared across all instances. GetNextId advances it atomically, so the first id handed
        /// out is 2, not 1.
        /// </summary>
        private static int nextUniuqeId = 1;

        /// <summary>
        /// Set only when the column came from an existing model definition; it stays null for a new
        /// column and is carried over by the protected copy constructor.
        /// </summary>
        public int? OriginalPosition { get; private set; }
        public int UniqueId { get; private set; }

        #region Dependency properties
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(ColumnDefinitionVM), new PropertyMetadata(null));
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { this.SetValue(NameProperty, value); }
        }
        public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.Register("IsHidden", typeof(bool), typeof(ColumnDefinitionVM), new PropertyMetadata(false));
        public bool IsHidden
        {
            get { return (bool)GetValue(IsHiddenProperty); }
            set { this.SetValue(IsHiddenProperty, value); }
        }
        public static readonly DependencyProperty TotalingTypeProperty = DependencyProperty.Register("TotalingType", typeof(TotalingType), typeof(ColumnDefinitionVM), new PropertyMetadata(default(TotalingType)));
        public TotalingType TotalingType
        {
            get { return (TotalingType)GetValue(TotalingTypeProperty); }
            set { this.SetValue(TotalingTypeProperty, value); }
        }
        public static readonly DependencyProperty DisplayDecimalsProperty = DependencyProperty.Register("DisplayDecimals", typeof(bool), typeof(ColumnDefinitionVM), new PropertyMetadata(false));
        public bool DisplayDecimals
        {
            get { return (bool)GetValue(DisplayDecimalsProperty); }
            set { this.SetValue(DisplayDecimalsProperty, value); }
        }
        public static readonly DependencyProperty DisplayTypeProperty = DependencyProperty.Register("DisplayType", typeof(DisplayType), typeof(ColumnDefinitionVM), new PropertyMetadata(default(DisplayType)));
        public DisplayType DisplayType
        {
            get { return (DisplayType)GetValue(DisplayTypeProperty); }
            set { this.SetValue(DisplayTypeProperty, value); }
        }
        public static readonly DependencyProperty IncludeAverageProperty = DependencyProperty.Register("IncludeAverage", typeof(bool), typeof(ColumnDefinitionVM), new PropertyMetadata(false));
        public bool IncludeAverage
        {
            get { return (bool)GetValue(IncludeAverageProperty); }
            set { this.SetValue(IncludeAverageProperty, value); }
        }
        public static readonly DependencyProperty IncludeLTrendProperty = DependencyProperty.Register("IncludeLTrend", typeof(bool), typeof(ColumnDefinitionVM), new PropertyMetadata(false));
        public bool IncludeLTrend
        {
            get { return (bool)GetValue(IncludeLTrendProperty); }
            set { this.SetValue(IncludeLTrendProperty, value); }
        }
        public static readonly DependencyProperty IncludeExpCurveProperty = DependencyProperty.Register("IncludeExpCurve", typeof(bool), typeof(ColumnDefinitionVM), new PropertyMetadata(false));
        public bool IncludeExpCurve
        {
            get { return (bool)GetValue(IncludeExpCurveProperty); }
            set { this.SetValue(IncludeExpCurveProperty, value); }
        }
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(ColumnDefinitionVM), new PropertyMetadata(null));
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { this.SetValue(HeaderProperty, value); }
        }
        public static readonly DependencyProperty FormulaProperty = DependencyProperty.Register("Formula", typeof(IList<FormulaToken>), typeof(ColumnDefinitionVM), new PropertyMetadata(null));
        public IList<FormulaToken> Formula
        {
            get { return (IList<FormulaToken>)GetValue(FormulaProperty); }
            set { this.SetValue(FormulaProperty, value); }
        }

        /// <summary>
        /// Registered read-only, so only this class can write it through the key, while bindings
        /// read it through FormulaStringProperty.DependencyProperty.
        /// </summary>
        public static readonly DependencyPropertyKey FormulaStringProperty = DependencyProperty.RegisterReadOnly("FormulaString", typeof(string), typeof(ColumnDefinitionVM), new PropertyMetadata(null));
        public string FormulaString
        {
            get { return (string)GetValue(FormulaStringProperty.DependencyProperty); }
            private set { this.SetValue(FormulaStringProperty, value); }
        }

        #endregion

        public bool IsUltimate { get; set; }

        /// <summary>
        /// With a null original, only a fresh UniqueId is assigned: originalPosition and formula
        /// are ignored, and every other property keeps its registered default. FormulaString then
        /// stays null, so validation reports the missing formula.
        /// </summary>
        public ColumnDefinitionVM(ColumnDefinition original, int originalPosition, IList<FormulaToken> formula)
        {
            if (original != null)
            {
                this.OriginalPosition = originalPosition;

                this.UniqueId = original.Id;
                this.Name = original.Name;
                this.IsHidden = original.Hidden;

                this.TotalingType = original.TotalingType;
                // Any nonzero value counts as true, and GetDefinition writes true back as
                // DoubleDecimals, so any other nonzero setting is normalised on the way back.
                this.DisplayDecimals = original.ShowDecimals != 0;

                this.DisplayType = original.DisplayType;

                // Each flag is tested separately. For example, Average|ExpWeighted gives
                // IncludeAverage and IncludeExpCurve true and IncludeLTrend false; other bits are
                // not kept.
                this.IncludeAverage = (original.IncludedStatistics & Belnevan.Client.Common.StatisticsType.Average) != 0;
                this.IncludeLTrend = (original.IncludedStatistics & StatisticsType.LTrend) != 0;
                this.IncludeExpCurve = (original.IncludedStatistics & StatisticsType.ExpWeighted) != 0;
                this.Header = original.Header;
                this.Formula = formula;
            }
            else UniqueId = GetNextId();
        }

        #region Error handling
        /// <summary>
        /// Only FormulaString is validated; any other column name yields null, meaning no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(FormulaString):
                        if (string.IsNullOrEmpty(FormulaString))
                            return "A column must have a formula in a method";
                        break;
                }
                return null;
            }
        }

        #region IDataErrorInfo Members
        public string Error { get; private set; }
        #endregion IDataErrorInfo Members

        public bool IsValid { get; set; }
        #endregion


        /// <summary>
        /// Runs for every dependency property of this class. Setting FormulaString here re-enters
        /// this method, so bindings also get a notification for FormulaString.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            FirePropertyChanged(e.Property.Name);

            if (e.Property == FormulaProperty)
                FormulaString = FormulaToken.ToString(Formula, true);
        }

        private void FirePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Rebuilds the statistics flags from the three booleans and maps the formula through
        /// FormulaToken.UpdateColumnRef with the given map. Select plus ToList produces a new list
        /// rather than returning this instance's list. A null formula stays null.
        /// </summary>
        public ColumnDefinition GetDefinition(IDictionary<int, int> map)
        {
            StatisticsType includedStatistics = 0;
            if (IncludeAverage)
                includedStatistics |= StatisticsType.Average;
            if (IncludeLTrend)
                includedStatistics |= StatisticsType.LTrend;
            if (IncludeExpCurve)
                includedStatistics |= StatisticsType.ExpWeighted;

            return new ColumnDefinition
            {
                Id = UniqueId,
                DisplayType = this.DisplayType,
                Formula = Formula == null ? null : Formula.Select(t => FormulaToken.UpdateColumnRef(t, map)).ToList(),
                Header = Header,
                Hidden = IsHidden,
                IncludedStatistics = includedStatistics,
                Name = Name,
                ShowDecimals = DisplayDecimals ? Prirebex.Model.Interface.DisplayDecimals.DoubleDecimals : Prirebex.Model.Interface.DisplayDecimals.Zero,
                TotalingType = TotalingType
            };
        }
        /// <summary>
        /// Same conversion as GetDefinition, except that the formula list is passed by reference
        /// with no column remapping, so the model object and this instance share one list.
        /// </summary>
        public ColumnDefinition GetDefinitionWithoutMapping()
        {
            StatisticsType includedStatistics = 0;
            if (IncludeAverage)
                includedStatistics |= StatisticsType.Average;
            if (IncludeLTrend)
                includedStatistics |= StatisticsType.LTrend;
            if (IncludeExpCurve)
                includedStatistics |= StatisticsType.ExpWeighted;

            return new ColumnDefinition
            {
                Id = UniqueId,
                DisplayType = this.DisplayType,
                Formula = Formula,
                Header = Header,
                Hidden = IsHidden,
                IncludedStatistics = includedStatistics,
                Name = Name,
                ShowDecimals = DisplayDecimals ? Prirebex.Model.Interface.DisplayDecimals.DoubleDecimals : Prirebex.Model.Interface.DisplayDecimals.Zero,
                TotalingType = TotalingType
            };
        }

        #region ICloneable Members

        /// <summary>
        /// Goes through the protected constructor, so UniqueId is not copied and keeps its default
        /// of 0.
        /// </summary>
        public object Clone()
        {
            return new ColumnDefinitionVM(this);
        }

        #endregion

        /// <summary>
        /// Copies OriginalPosition here because CopyFrom leaves both OriginalPosition and UniqueId
        /// unchanged.
        /// </summary>
        protected ColumnDefinitionVM(ColumnDefinitionVM other)
        {
            this.OriginalPosition = other.OriginalPosition;
            CopyFrom(other);
        }

        /// <summary>
        /// Formula is assigned by reference, so afterwards both instances hold the same token list.
        /// In-place edits by OnReferencedColumnNameChanged on one therefore show in the other's
        /// list, while only the edited instance's FormulaString is refreshed.
        /// </summary>
        public void CopyFrom(ColumnDefinitionVM other)
        {
            this.Name = other.Name;
            this.IsHidden = other.IsHidden;
            this.TotalingType = other.TotalingType;
            this.DisplayDecimals = other.DisplayDecimals;
            this.DisplayType = other.DisplayType;
            this.IncludeAverage = other.IncludeAverage;
            this.IncludeLTrend = other.IncludeLTrend;
            this.IncludeExpCurve = other.IncludeExpCurve;
            this.Header = other.Header;
            this.Formula = other.Formula;
            this.IsUltimate = other.IsUltimate;
        }

        /// <summary>
        /// Exposes UniqueId as the identifier required by IColumnDataItem.
        /// </summary>
        public int Id => UniqueId;

        /// <summary>
        /// Interlocked.Increment makes concurrent calls return distinct values and returns the
        /// incremented value, not the previous one.
        /// </summary>
        private static int GetNextId()
        {
            int result = Interlocked.Increment(ref nextUniuqeId);
            if (result == 99999)
                Interlocked.CompareExchange(ref nextUniuqeId, 1, 999999);
            return result;
        }

        /// <summary>
        /// Replaces every token whose RefId equals columnId with a column token carrying the new
        /// name. Because the list is changed in place, the Formula property itself does not change,
        /// so OnPropertyChanged never rebuilds the text; the explicit FormulaString update below
        /// does that. With a null formula, n is 0 and nothing happens.
        /// </summary>
        internal void OnReferencedColumnNameChanged(string newColumnName, int columnId)
        {
            var isChanged = false;
            var n = Formula?.Count ?? 0;
            for (var i = 0; i < n; i++)
            {
                if (Formula[i].RefId == columnId)
                {
                    var t = new FormulaToken(newColumnName, columnId, DataObjectCategory.Column);
                    Formula[i] = t;
                    isChanged = true;
                }
            }

            if (isChanged)
                FormulaString = FormulaToken.ToString(Formula, true);
        }
    }
}
