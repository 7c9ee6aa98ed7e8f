using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Solrotec.LossReserving.UI.Views.TFA;
using Prirebex.Model.Interface;
namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// Maintains a single loss dev or tail factor analysis curve to be displayed to the user.  
    /// This class also performs all validation for changes to the curve as well as any automatic recalcs of interpolated values.
    /// </summary>
    public partial class TailFactorCurveViewModel
       // ReSharper disable InconsistentNaming
      : DependencyObject, IDataErrorInfo
    {
        /// <summary>
        /// Maps the validated column names to their validators.
        /// </summary>
        private static readonly Dictionary<string, Func<TailFactorCurveViewModel, string>> ColumnValidators = new Dictionary<string, Func<TailFactorCurveViewModel, string>>(
          System.StringComparer.InvariantCultureIgnoreCase)
          {
              { "FitConstant", ValidateFitConstant },
              { "Cutoff", ValidateCutoff }
          };
        /// <summary>
        /// Defines the data for display in the table below the curve.  This data also includes rows for extrapolated values to the cutoff age.  
        /// </summary>
        private ObservableCollection<TailFactorRow> _data;
        /// <summary>
        /// Number of rows that came from the input data. Rows from 0 up to this index are source
        /// rows, and the row at this index is the first extrapolated row. The tail factor is read
        /// from that row.
        /// </summary>
        private int _sourceRowCount;
        /// <summary>
        /// Defines the value of C and is used to display data to the user that it has changed.
        /// </summary>
        public static readonly DependencyProperty FitConstantProperty = DependencyProperty.Register("FitConstant", typeof(double), typeof(TailFactorCurveViewModel), new PropertyMetadata(0d));
        /// <summary>
        /// Allows the user to adjust the value of C.  Useful for adjusting the fitted curve when the initial age of the data is one and the data contains one or more zeros.  
        /// Actual parameters are 1 / (x + c)^d.
        /// </summary>
        public double FitConstant
        {
            get { return (double)GetValue(FitConstantProperty); }
            set { SetValue(FitConstantProperty, value); }
        }
        private static readonly DependencyPropertyKey FitParametersProperty = DependencyProperty.RegisterReadOnly("FitParameters", typeof(FitParameters), typeof(TailFactorCurveViewModel), new PropertyMetadata(default(FitParameters)));
        /// <summary>
        /// Holds the information for slope, intercept, and rsquared for the fit.  The labels should be standardized and displayed about the grid so that 
        /// the user is informed about the quality of the fit.  
        /// </summary>
        public FitParameters FitParameters
        {
            get { return (FitParameters)GetValue(FitParametersProperty.DependencyProperty); }
            private set { SetValue(FitParametersProperty, value); }
        }
        /// <summary>
        /// Defines the actual age to which the data should be adjusted.  This will define how many rows of calculated values are defined.
        /// </summary>
        public static readonly DependencyProperty CutoffProperty = DependencyProperty.Register("Cutoff", typeof(double), typeof(TailFactorCurveViewModel), new PropertyMetadata(0d), CutoffValidationCallback);
        /// <summary>
        /// Runs before the value is stored, so a cutoff above 264 is rejected outright and never
        /// reaches OnPropertyChanged. Values that are too small pass this check and are caught
        /// later by ValidateCutoff.
        /// </summary>
        private static bool CutoffValidationCallback(object value)
        {
            return (double)value <= 264;
        }
        /// <summary>
        /// Allows the user to adjust the final age for extrapolated values.  This will adjust the size of the data table and graph.
        /// </summary>
        public double Cutoff
        {
            get { return (double)GetValue(CutoffProperty); }
            set { SetValue(CutoffProperty, value); }
        }
        /// <summary>
        /// Defines the product of the interpolated values beyond the source data.  This value is calculated and displayed to the user.
        /// </summary>
        public static readonly DependencyProperty TailFactorProperty = DependencyProperty.Register("TailFactor", typeof(double), typeof(TailFactorCurveViewModel), new PropertyMetadata(0d));
        public double TailFactor
        {
            get { return (double)GetValue(TailFactorProperty); }
            set { SetValue(TailFactorProperty, value); }
        }

        /// <summary>
        /// Returns the actual curve type for this holder.
        /// </summary>
        public TFACurveType CurveType { get { return FitModel.CurveType; } }

        /// <summary>
        /// Defines the fit algorithm to be used for this curve.  This is recalculated each time any value is changed by the user.
        /// </summary>
        public TailFactorAnalysis FitModel { get; private set; }

        /// <summary>
        /// Defines the data for display in the table below the curve.  This data also includes rows for extrapolated values to the cutoff age.  
        /// </summary>
        public static readonly DependencyPropertyKey DataProperty = DependencyProperty.RegisterReadOnly("Data", typeof(TailFactorTable), typeof(TailFactorCurveViewModel), new PropertyMetadata(null));
        /// <summary>
        /// Defines the data to be displayed on the graph.  NaNs are removed from this as well as any values labeled as Excluded in the table.
        /// </summary>
        private static readonly DependencyPropertyKey GraphDataProperty = DependencyProperty.RegisterReadOnly("GraphData", typeof(IEnumerable<TailFactorRow>), typeof(TailFactorCurveViewModel), new PropertyMetadata(null));
        /// <summary>
        /// Defines the line drawn on the graph.  These values are recalculated each time data is changed.  
        /// </summary>
        private static readonly DependencyPropertyKey FittedLineDataProperty = DependencyProperty.RegisterReadOnly("FittedLineData", typeof(IEnumerable<Point>), typeof(TailFactorCurveViewModel), new PropertyMetadata(null));
        public TailFactorTable Data
        {
            get { return (TailFactorTable)GetValue(DataProperty.DependencyProperty); }
            private set { SetValue(DataProperty, value); }
        }
        public IEnumerable<TailFactorRow> GraphData
        {
            get { return (IEnumerable<TailFactorRow>)GetValue(GraphDataProperty.DependencyProperty); }
            private set { SetValue(GraphDataProperty, value); }
        }
        public IEnumerable<Point> FittedLineData
        {
            get { return (IEnumerable<Point>)GetValue(FittedLineDataProperty.DependencyProperty); }
            private set { SetValue(FittedLineDataProperty, value); }
        }

        /// <summary>
        /// Defines whether we should display the graph or not.  Useful for hiding non-selected curves.
        /// </summary>
        public static readonly DependencyProperty ShowGraphProperty = DependencyProperty.Register("ShowGraph", typeof(bool), typeof(TailFactorCurveViewModel), new PropertyMetadata(false));
        /// <summary>
        /// Defines whether this curve is enabled.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool), typeof(TailFactorCurveViewModel), new PropertyMetadata(false));
        /// <summary>
        /// Allows the user to change slope sign of the original data.  
        /// </summary>
        public static readonly DependencyProperty FitBelowOneProperty = DependencyProperty.Register("FitBelowOne", typeof(bool), typeof(TailFactorCurveViewModel), new PropertyMetadata(false));
        /// <summary>
        /// Defines whether this curve uses the fit constant and should be enabled or disabled on the user interface.
        /// </summary>
        public bool SupportsFitConstant { get { return FitModel.SupportsConstant; } }
        /// <summary>
        /// Defines whether we should display the graph or not.  Useful for hiding non-selected curves.
        /// </summary>
        public bool ShowGraph
        {
            get { return (bool)GetValue(ShowGraphProperty); }
            set { SetValue(ShowGraphProperty, value); }
        }
        /// <summary>
        /// Defines whether this curve is enabled.
        /// </summary>
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }
        /// <summary>
        /// Allows the user to change slope sign of the original data.  
        /// </summary>
        public bool FitBelowOne
        {
            get { return (bool)GetValue(FitBelowOneProperty); }
            set { SetValue(FitBelowOneProperty, value); }
        }
        /// <summary>
        /// Defines the actual number of input points.
        /// </summary>
        public int Count { get { return _sourceRowCount; } }
        /// <summary>
        /// Defines the initial age for the series.
        /// </summary>
        public double InitialAge { get { return _data == null || _data.Count <= 0 ? 1 : _data[0].Age; } }

        private double _ageIncrement = 1;
        /// <summary>
        /// Defines the distance between each age input.
        /// </summary>
        public double AgeIncrement { get { return _ageIncrement; } }

        /// <summary>
        /// Every edit to the cutoff, the constant or the fit direction leads to a full refit.
        /// Cutoff changes reach Fit through AdjustTable, so the table is resized before the curve
        /// is refitted.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == CutoffProperty)
            {
                AdjustTable((double)e.NewValue);
            }
            if (e.Property == FitConstantProperty)
            {
                Fit();
            }
            if (e.Property == FitBelowOneProperty)
            {
                // The direction flag has to be set on the model before Fit runs. GraphData is
                // rebuilt afterwards because the set of rows the model accepts as valid may have
                // changed.
                FitModel.FitNegative = (bool)e.NewValue;
                Fit();
                GraphData = _data.Where(GraphDataFilter).ToArray();
            }
        }

        private static string ValidateCutoff(TailFactorCurveViewModel curve)
        {
            return curve.ValidateCutoff(curve.Cutoff);
        }
        /// <summary>
        /// Indexes _data at _sourceRowCount, which relies on at least one extrapolated row always
        /// following the source rows. The data constructor adds that row. The default constructor
        /// does not, since it leaves _sourceRowCount at zero.
        /// </summary>
        private string ValidateCutoff(double value)
        {
            if (value < _data[_sourceRowCount].Age)
                return "Cutoff age is too small";
            if (value > 264)
                return "Cutoff age is too large";
            return string.Empty;
        }
        /// <summary>
        /// Validates the fit constant against the initial age of the data.
        /// </summary>
        private static string ValidateFitConstant(TailFactorCurveViewModel curve)
        {
            // The constant must stay above minus the first age, so that x + c is positive at every
            // source age. For example, with a first age of 1, C must be greater than -1.
            if (curve.FitConstant <= -curve._data[0].Age)
                return string.Format("C parameter is too small. Must be greater than {0:N}", -curve._data[0].Age);
            if (curve.FitConstant >= 255)
                return "C parameter is too large. Needs to be less than 255";
            return string.Empty;
        }

        /// <summary>
        /// Used by WPF validation through IDataErrorInfo and also by the parent dialog's CanSave.
        /// An empty string means the column is valid, and so does a column that has no validator.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                Func<TailFactorCurveViewModel, string> validator;
                return ColumnValidators.TryGetValue(columnName, out validator) ? validator.Invoke(this) : string.Empty;
            }
        }

        public string Error
        {
            get { return string.Empty; }
        }

        #region Private Members

        /// <summary>
        /// An invalid cutoff leaves the table and the fit exactly as they were. It does not shrink
        /// or grow the table.
        /// </summary>
        private void AdjustTable(double cutoff)
        {
            if (ValidateCutoff(cutoff).Length > 0)
                return;
            
            // Adds a small tolerance, one hundredth divided by twelve, so that floating point
            // drift in the accumulated ages cannot drop the row that lands exactly on the cutoff.
            // For example, with ages 1, 2, 3 and a cutoff of 5, rows are kept for ages 4 and 5.
            cutoff += 10E-03 / 12;
            var age = _data[_sourceRowCount].Age + _ageIncrement;
            var i = _sourceRowCount + 1;
            // Existing extrapolated rows are reused, and only the missing ones are appended. On
            // exit, i is the number of rows the table should hold, so any surplus rows past i are
            // removed next.
            while (age <= cutoff)
            {
                if (i >= _data.Count)
                    _data.Add(new ExtrapolatedRow(age));
                ++i;
                age += _ageIncrement;
            }
            while (_data.Count > i)
            {
                _data.RemoveAt(i);
            }
            Fit();
        }
        private void Fit()
        {
            // If the constant is invalid, the previous fit results stay in place and are not
            // recomputed.
            if (ValidateFitConstant(this).Length > 0)
                return;
            var points = new List<Point>();
            foreach (var tfacDataRow in _data)
            {
                if (tfacDataRow.IsExcluded)
                    continue;
                // A user override replaces the original value whenever one is set. Rows that are
                // NaN, excluded, or rejected by the model are left out of the regression, but they
                // still receive interpolated values below.
                var v = double.IsNaN(tfacDataRow.Override) ? tfacDataRow.Original : tfacDataRow.Override;
                if (!double.IsNaN(v) && FitModel.IsValueValid(v))
                {
                    points.Add(new Point(tfacDataRow.Age, v));
                }
            }
            FitModel.Constant = FitConstant;
            FitModel.Fit(points);
            FitParameters = new FitParameters(FitModel.YIntercept, FitModel.Slope, FitModel.RSquared);
            var prod = 1.0;
            // Multiplies backward from the last row, so each row's cumulative value is the product
            // of its own interpolated factor and every later one up to the cutoff. For example,
            // factors 1.02, 1.01 and 1.005 give a cumulative of about 1.0353 at the first of them.
            for (int i = _data.Count - 1; i >= 0; --i)
            {
                var r = _data[i];
                r.Interpolated = FitModel.GetInterpolatedValue(r.Age);
                prod *= r.Interpolated;
                r.InterpolatedCumulative = prod;
            }
            // The tail factor is the cumulative product that starts at the first extrapolated row,
            // which means it covers only the ages beyond the source data.
            TailFactor = _data[_sourceRowCount].InterpolatedCumulative;
            Data.UpdateDataArray();
            UpdateFittedLineData();
            InvalidateProperty(DataProperty.DependencyProperty);
        }
        private void UpdateFittedLineData()
        {
            if (_data.Count == 0)
            {
                FittedLineData = Enumerable.Empty<Point>();
            }
            var points = new List<Point>();
            var finalAge = _data[_data.Count - 1].Age + _ageIncrement;
            // Samples every 0.1 of age, from one unit before the first age to one increment past
            // the last row, so the drawn line runs a little beyond the table at both ends. Ages
            // where the model throws, or where it returns NaN or infinity, are skipped.
            for (var age = _data[0].Age - 1; age <= finalAge; age += 0.1)
            {
                double value;
                try
                {
                    value = FitModel.GetInterpolatedValue(age);
                }
                catch
                {
                    continue;
                }
                if (!double.IsNaN(value) && !double.IsNegativeInfinity(value) && !double.IsPositiveInfinity(value))
                    points.Add(new Point(age, value));
            }
            FittedLineData = points;
        }

        #endregion

        public TailFactorCurveViewModel()
            : this(new InversePowerCurve())
        {
        }
        public TailFactorCurveViewModel(TailFactorAnalysis fitModel)
        {
            FitModel = fitModel;
            _data = new ObservableCollection<TailFactorRow>();
            // Sample rows for ages 9 down to 1, each with a value equal to its age. No rows get
            // change handlers here, and _sourceRowCount stays at zero.
            for (var i = 9; i > 0; --i)
                _data.Add(new SourceRow(new TailFactorSource { Age = i, IsExcluded = false, Original = i },fitModel));
            Data = new TailFactorTable(_data);
            GraphData = _data.Where(GraphDataFilter).ToArray();
            Cutoff = 20;
            ShowGraph = true;
        }
        public TailFactorCurveViewModel(TailFactorAnalysis fitModel, List<TailFactorSource> data, double cutoff, double ageIncrement)
        {
            // An empty list is rejected because later code reads the first and last source rows.
            if (data.Count == 0)
                throw new ArgumentException();
            Enabled = true;
            FitModel = fitModel;
            _data = new ObservableCollection<TailFactorRow>(data.Select(d =>
            {
                var r = new SourceRow(d, fitModel);
                // Any edit to a source row triggers a refit. The refit is queued on the dispatcher
                // so that it runs after the edit has finished.
                r.PropertyChanged += DataTableChanged;
                return r;
            }));
            _sourceRowCount = _data.Count;
            // One extrapolated row is added straight away, so that _data[_sourceRowCount] exists
            // before Cutoff is set and validated.
            _ageIncrement = ageIncrement; var finalAge = _data[_data.Count - 1].Age + ageIncrement;
            _data.Add(new ExtrapolatedRow(finalAge));
            Data = new TailFactorTable(_data);
            GraphData = _data.Where(GraphDataFilter).ToArray();
            // Setting Cutoff here makes AdjustTable add the rest of the rows and run the first
            // fit. Because of this, Data must already be assigned, since Fit calls
            // Data.UpdateDataArray.
            Cutoff = cutoff;
            ShowGraph = true;
        }

        private void DataTableChanged(object sender, PropertyChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Fit();
                GraphData = _data.Where(GraphDataFilter).ToArray();
            }));
        }
        private static bool GraphDataFilter(TailFactorRow r)
        {
            return !r.IsExcluded && !double.IsNaN(r.Value);
        }

        /// <summary>
        /// Only the source rows are saved. Extrapolated rows are rebuilt from the cutoff when the
        /// data is loaded again.
        /// </summary>
        public TFACurveData GetData()
        {
            var result = new TFACurveData
            {
                NumPoints = Count,
                AgeInc = AgeIncrement,
                Cutoff = Cutoff,
                InitialAge = InitialAge,
                CurveType = CurveType,
                Constant = FitConstant,
                Enabled = Enabled,
                FitNegative = FitBelowOne,
                ActualPoints = new List<double>(Count),
                Exclude = new List<bool>(Count),
                ModifiedPoints = new List<double>(Count)
            };
            for (var i = 0; i < Count; i++)
            {
                var r = _data[i];
                result.ActualPoints.Add(r.Original);
                result.ModifiedPoints.Add(r.Override);
                result.Exclude.Add(r.IsExcluded);
            }
            return result;
        }

        // ReSharper restore InconsistentNaming

        /// <summary>
        /// Provides a single row of the data in the table below.  This row represents an age that the user has specified they would like included in the analysis of this curve type.
        /// </summary>
        internal partial class SourceRow : TailFactorRow
        {
            private readonly TailFactorAnalysis _fitModel;

            public SourceRow(TailFactorSource source, TailFactorAnalysis fitModel)
                : base(source.Age, source.Original ?? double.NaN, source.Override ?? double.NaN, source.IsExcluded)
            {
                _fitModel = fitModel;
            }

            public override bool IsExcluded
            {
                // A row is treated as excluded whenever the model rejects its value, regardless of
                // what the user has chosen.
                get { return !_fitModel.IsValueValid(Value) || base.IsExcluded; }
                set { base.IsExcluded = value; }
            }
        }

        /// <summary>
        /// Provides a single row of the data in the table below.  This row represents an age that the user has not  specified they would like included in the analysis of this curve type, but that lies
        /// between the last source age and the cutoff age.
        /// </summary>
        internal class ExtrapolatedRow : TailFactorRow
        {
            public ExtrapolatedRow(double age) :
                base(age, double.NaN, double.NaN, false)
            {
            }

            /// <summary>
            /// Extrapolated rows have no override and are never excluded, so they always take part
            /// in the product and appear on the graph when their value is not NaN.
            /// </summary>
            public override double Override { get { return double.NaN; } }

            public override bool IsExcluded { get { return false; } }

            public override bool IsReadOnly
            {
                get { return true; }
            }
        }
    }
}
