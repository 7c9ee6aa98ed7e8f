/*
 * Manages a dialog that holds three tail-factor curve models (inverse power, exponential and
 * Weibull), shows one of them for editing and copies the shared settings for cutoff and
 * fit-below-one to all three. Each constructor builds the three curve models, either with no data,
 * from raw values at evenly spaced ages or from stored per-curve data, and then calls
 * SetupBindings. SetupBindings puts the curves in a list, selects the first, syncs the cutoff,
 * computes the shared ranges and subscribes to data changes. Dependency-property changes are
 * handled in OnPropertyChanged, where a flag stops a cutoff read from the selected curve from
 * being written back to every curve. Validation goes to the selected curve, and saving is blocked
 * while any curve reports an error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.Views.TFA;
using Prirebex.Model.Interface;
namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class TailFactorAnalysisViewModel
        : DialogViewModel,
        IDataErrorInfo
    {
        /// <summary>
        /// Changes reach OnPropertyChanged, which swaps SelectedCurve and reloads Cutoff from it;
        /// the setter clamps to the curve list, so it needs SetupBindings to have built that list
        /// first.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(TailFactorAnalysisViewModel), new PropertyMetadata(0));
        private List<TailFactorCurveViewModel> _curveModels;
        /// <summary>
        /// True only while UpdateCutoff runs, so the Cutoff change it causes is not copied to every
        /// curve.
        /// </summary>
        private bool _forcedCutoffChange;
        /// <summary>
        /// Allows the user to change the current curve being viewed and edited.
        /// </summary>
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { if (value < 0) value = 0; else if (value >= _curveModels.Count) value = _curveModels.Count - 1; SetValue(SelectedIndexProperty, value); } }

        /// <summary>
        /// Holds the actual method utilized to calculate and display the results of the analysis.
        /// </summary>
        public static readonly DependencyPropertyKey SelectedCurveProperty = DependencyProperty.RegisterReadOnly("SelectedCurve", typeof(TailFactorCurveViewModel), typeof(TailFactorAnalysisViewModel), new PropertyMetadata(null));
        /// <summary>
        /// Returns the actual curve selected by the user, updated whenever the selected index is changed.
        /// </summary>
        public TailFactorCurveViewModel SelectedCurve { get { return (TailFactorCurveViewModel)GetValue(SelectedCurveProperty.DependencyProperty); } private set { SetValue(SelectedCurveProperty, value); } }

        /// <summary>
        /// Defines the source to refresh with any new values
        /// </summary>
        public String SourceLabel { get; set; }

        /// <summary>
        /// Defines whether there's a link to a control to automatically refresh.
        /// </summary>
        public bool AutoRefreshEnabled { get { return !String.IsNullOrWhiteSpace(SourceLabel); } }

        public static readonly DependencyProperty AutoRefreshProperty =
            DependencyProperty.Register("AutoRefresh", typeof (bool), typeof (TailFactorAnalysisViewModel),
                new PropertyMetadata(false, AutoRefreshChanged));

        /// <summary>
        /// A toggle of AutoRefresh marks the dialog as having unsaved changes.
        /// </summary>
        private static void AutoRefreshChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var vm = d as TailFactorAnalysisViewModel;
            if (vm != null)
                vm.IsDirty = true;
        }

        public bool AutoRefresh
        {
            get { return (bool) GetValue(AutoRefreshProperty); }
            set { SetValue(AutoRefreshProperty, value); }
        }
        /// <summary>
        /// When the user sets it, the value goes to all three curves; when the selection changes,
        /// it takes the selected curve's own cutoff instead.
        /// </summary>
        public static readonly DependencyProperty CutoffProperty = DependencyProperty.Register("Cutoff", typeof(double), typeof(TailFactorAnalysisViewModel), new PropertyMetadata(0d));
        public double Cutoff
        {
            get { return (double)GetValue(CutoffProperty); }
            set { SetValue(CutoffProperty, value); }
        }
        /// <summary>
        /// Defines how the calculated tail is produced using something of the form 1 / ( x ^ y ).
        /// </summary>
        public TailFactorCurveViewModel InversePower { get; private set; }
        /// <summary>
        /// Defines how the calculated tail is produced using something of the form e ^ (a + bx).
        /// </summary>
        public TailFactorCurveViewModel Exponential { get; private set; }
        /// <summary>
        /// Defines how the calculated tail is produced using something of the form e ^ ( (x ^ a) / c ).
        /// </summary>
        public TailFactorCurveViewModel Weibull { get; private set; }

        /// <summary>
        /// The branches handle selection, the fit-below-one flag and the cutoff; the cutoff branch
        /// is last, so its early return skips nothing else.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == SelectedIndexProperty)
            {
                // The index was clamped by the setter, so it is within the three-entry list.
                SelectedCurve = _curveModels[(int)e.NewValue];
                // For example, switching to index 2 shows Weibull's cutoff without overwriting the
                // cutoffs held by the other two curves.
                UpdateCutoff(SelectedCurve.Cutoff);
            }
            if (e.Property == FitBelowOneProperty)
            {
                var v = (bool)e.NewValue;
                // The flag is shared, so every curve gets the same value.
                foreach (var cm in _curveModels)
                    cm.FitBelowOne = v;
            }
            if (e.Property == CutoffProperty)
            {
                if (_forcedCutoffChange)
                    return;
                var v = (double)e.NewValue;
                foreach (var cm in _curveModels)
                    cm.Cutoff = v;
                // Cutoff errors count in CanSave, so the save state is checked again after each
                // user edit.
                UpdateSaveStatus();
            }
        }

        /// <summary>
        /// Private key, so only UpdateProperties can set it.
        /// </summary>
        private static readonly DependencyPropertyKey NumPeriodsProperty = DependencyProperty.RegisterReadOnly("NumPeriods", typeof(int), typeof(TailFactorAnalysisViewModel), new PropertyMetadata(0));
        /// <summary>
        /// Defines the maximum number of calculated periods for all curves.
        /// </summary>
        public int NumPeriods { get { return (int)GetValue(NumPeriodsProperty.DependencyProperty); } private set { SetValue(NumPeriodsProperty, value); } }

        private static readonly DependencyPropertyKey MaxValueProperty = DependencyProperty.RegisterReadOnly("MaxValue", typeof(double), typeof(TailFactorAnalysisViewModel), new PropertyMetadata(0d));
        /// <summary>
        /// Defines the maximum displayed value for all curves.
        /// </summary>
        public double MaxValue { get { return (double)GetValue(MaxValueProperty.DependencyProperty); } private set { SetValue(MaxValueProperty, value); } }

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(TailFactorAnalysisViewModel), new PropertyMetadata(0d));
        /// <summary>
        /// Defines the minimum displayd value for all curves.
        /// </summary>
        public double MinValue { get { return (double)GetValue(MinValueProperty); } set { SetValue(MinValueProperty, value); } }

        public static readonly DependencyProperty FitBelowOneProperty = DependencyProperty.Register("FitBelowOne", typeof(bool), typeof(TailFactorAnalysisViewModel), new PropertyMetadata(false));
        /// <summary>
        /// Defines whether to fit the curve to values less than 1.
        /// </summary>
        public bool FitBelowOne { get { return (bool)GetValue(FitBelowOneProperty); } set { SetValue(FitBelowOneProperty, value); } }

        public IEnumerable<TailFactorCurveViewModel> Curves { get { return _curveModels; } }

        #region Private Members

        /// <summary>
        /// Scans all curves for the longest data series and the widest value range, so every curve
        /// can be drawn against shared axes; for example, counts of 10, 12 and 8 give NumPeriods
        /// 12.
        /// </summary>
        private void UpdateProperties()
        {
            var numPer = 0;
            // Seeded with the opposite extremes so the first curve always replaces them.
            var maxValue = double.MinValue;
            var minValue = double.MaxValue;
            foreach (var cm in _curveModels)
            {
                if (numPer < cm.Data.Count)
                    numPer = cm.Data.Count;
                if (maxValue < cm.Data.MaxValue)
                    maxValue = cm.Data.MaxValue;
                if (minValue > cm.Data.MinValue)
                    minValue = cm.Data.MinValue;
            }
            // The period count is the largest row count gathered above.
            NumPeriods = numPer;
            MaxValue = maxValue;
            MinValue = minValue;
        }

        private void UpdateCutoff(double v)
        {
            // The finally block clears the flag even if the assignment throws, so later user edits
            // still reach every curve.
            _forcedCutoffChange = true;
            try
            {
                Cutoff = v;
            }
            finally
            {
                _forcedCutoffChange = false;
            }
        }

        private void SetupBindings()
        {
            // The list must exist before SelectedIndex is set, because the setter reads its count.
            _curveModels = new List<TailFactorCurveViewModel> { InversePower, Exponential, Weibull };
            SelectedIndex = 0;
            // Set directly because assigning 0 equals the default and raises no change, so the
            // selection branch of OnPropertyChanged would not run.
            SelectedCurve = _curveModels[0];
            UpdateCutoff(SelectedCurve.Cutoff);
            UpdateProperties();
            foreach (var cm in _curveModels)
            {
                // Any data change recomputes the shared ranges and marks the dialog dirty.
                cm.Data.PropertyChanged += CurveModelPropertyChanged;
                new Binding("FitConstant") { Source = cm, }; 
            }
            // True only when every curve already fits below one.
            FitBelowOne = _curveModels.TrueForAll(m => m.FitBelowOne);
        }

        private void CurveModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProperties();
            IsDirty = true;
        }

        #endregion

        /// <summary>
        /// Builds the three curves with no source data.
        /// </summary>
        public TailFactorAnalysisViewModel()
        {
            InversePower = new TailFactorCurveViewModel(new InversePowerCurve());
            Exponential = new TailFactorCurveViewModel(new ExponentialCurve());
            Weibull = new TailFactorCurveViewModel(new WeibullCurve());

            SetupBindings();
        }
        /// <summary>
        /// Gives each value an age starting at initialAge and stepping by ageIncrement; for
        /// example, values {a, b, c} with initialAge 12 and step 12 get ages 12, 24 and 36.
        /// </summary>
        public TailFactorAnalysisViewModel(double[] values, double initialAge, double ageIncrement)
        {
            var data = new List<TailFactorSource>();
            var age = initialAge;
            foreach (var v in values)
            {
                var temp = new TailFactorSource { Age = age, Original = v };
                data.Add(temp);
                age += ageIncrement;
            }
            // Age is one step past the last point, so continuing the example gives 48 + 9 × 12 =
            // 156.
            var maxAge = age + (9.0 * ageIncrement);
            // The third argument is maxAge here, while CreateModel fills the same position with
            // the stored cutoff.
            InversePower = new TailFactorCurveViewModel(new InversePowerCurve(), data, maxAge, ageIncrement);
            Exponential = new TailFactorCurveViewModel(new ExponentialCurve(), data, maxAge, ageIncrement);
            Weibull = new TailFactorCurveViewModel(new WeibullCurve(), data, maxAge, ageIncrement);

            SetupBindings();
            // A new analysis from raw values has not been stored yet, so it starts dirty.
            IsDirty = true;
        }

        public TailFactorAnalysisViewModel(IEnumerable<TFACurveData> values,  double initialAge, double ageIncrement)
        {
            // Keys by curve type; ToDictionary throws if two entries share a type.
            var d = (from c in values
                        select c).ToDictionary(c => c.CurveType);
            InversePower = CreateModel(ageIncrement, d, new InversePowerCurve());
            Exponential = CreateModel(ageIncrement, d, new ExponentialCurve());
            Weibull = CreateModel(ageIncrement, d, new WeibullCurve());


            SetupBindings();
            // Loaded state matches the stored data, so it starts clean.
            IsDirty = false;
        }

        /// <summary>
        /// Rebuilds one curve from its stored entry. If its type has no entry, it uses the first
        /// entry in the dictionary, and First throws when the dictionary is empty.
        /// </summary>
        private static TailFactorCurveViewModel CreateModel(double ageIncrement,
            Dictionary<TFACurveType, TFACurveData> data,
            TailFactorAnalysis curveModel)
        {
            double constant = 0;
            TFACurveData curveData;
            var sourceData = new List<TailFactorSource>();
            if (!data.TryGetValue(curveModel.CurveType, out curveData))
                curveData = (from d in data
                                select d.Value).First();
            constant = curveData.Constant;
            var age = curveData.InitialAge;
            // The stored increment replaces the parameter, so the caller's ageIncrement has no
            // effect here.
            ageIncrement = curveData.AgeInc;
            // ActualPoints, ModifiedPoints and Exclude are each read at indexes up to NumPoints −
            // 1, so each must hold at least NumPoints entries.
            for (var i = 0; i < curveData.NumPoints; i++)
            {
                var temp = new TailFactorSource
                {
                    Age = age,
                    Original = curveData.ActualPoints[i],
                    Override = curveData.ModifiedPoints[i],
                    IsExcluded = curveData.Exclude[i]
                };
                sourceData.Add(temp);
                age += ageIncrement;
            }
            // Restores cutoff, enabled state, fitted constant and fit-below-one from the stored
            // entry, with the graph shown.
            return new TailFactorCurveViewModel(curveModel, sourceData, curveData.Cutoff, ageIncrement)
            {
                ShowGraph = true,
                Enabled = curveData.Enabled,
                FitConstant = constant,
                FitBelowOne = curveData.FitNegative
            };
        }

        /// <summary>
        /// Blocks saving while any curve, not only the selected one, has a FitConstant or Cutoff
        /// error, in addition to the base checks.
        /// </summary>
        protected override bool CanSave(Window arg)
        {
            return base.CanSave(arg) && !_curveModels.Any(cm => cm["FitConstant"].Length > 0 || cm["Cutoff"].Length > 0);
        }

        /// <summary>
        /// Gives the message from the selected curve only, so bound fields show errors for the
        /// curve on view.
        /// </summary>
        public string this[string columnName]
        {
            get { return SelectedCurve[columnName]; }
        }

        /// <summary>
        /// Always empty; errors are reported per property through the indexer.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }
    }
}
