using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
    /// <summary>
    /// Process the values representing parts of the surrogate model.
    /// </summary>
    public class LabelProcessor : INotifyPropertyChanged
    {
        #region Private instance variables

        // Backing variables for all public properties.

        private string _ExposureType;
        private int _FirstExposurePeriodEndMonth;
        private int _FirstExposurePeriodYear;
        private int _LenDevlPeriods;
        private int _FirstDevelopmentMonth;
        private int _LenLastCalPeriod;
        private int _LenExpoPeriods;
        private int _NumExpoPeriods;
        private int _NumDevlPeriods;

        // Other private instance variables

        /// <summary>
        /// Caches the underlying data being managed by this object.
        /// </summary>
        /// <remarks>
        /// A <c>null</c> value indicates that the cached value needs to be regenerated.
        /// </remarks>
        private RVMService.HeaderDates? _LabelInfo = null;

        /// <summary>
        /// Dummy values used while building the label information.
        /// They are cleared whenever NumExpoPeriods or NumDevlPeriods changes.
        /// </summary>
        private double[][] _dummyTriangle;
        private double[][] _dummyColumn;

        /// <summary>
        /// Property changed dispatcher
        /// </summary>
        private Dispatcher _dispatcher;

        #endregion

        #region Public Properties

        public string ExposureType
        {
            get { return _ExposureType; }
            set
            {
                // An unchanged value neither clears the cache nor raises a notification, which
                // avoids redundant UI refreshes. The strings are compared by value.
                if (value != _ExposureType)
                {
                    _ExposureType = value;
                    Invalidate();
                }
            }
        }

        public int FirstExposurePeriodEndMonth
        {
            get { return _FirstExposurePeriodEndMonth; }
            set
            {
                if (value != _FirstExposurePeriodEndMonth)
                {
                    _FirstExposurePeriodEndMonth = value;
                    Invalidate();
                }
            }
        }

        public int FirstExposurePeriodYear
        {
            get { return _FirstExposurePeriodYear; }
            set
            {
                if (value != _FirstExposurePeriodYear)
                {
                    _FirstExposurePeriodYear = value;
                    Invalidate();
                }
            }
        }

        public int LenDevlPeriods
        {
            get { return _LenDevlPeriods; }
            set
            {
                if (value != _LenDevlPeriods)
                {
                    _LenDevlPeriods = value;
                    Invalidate();
                }
            }
        }

        public int FirstDevelopmentMonth
        {
            get { return _FirstDevelopmentMonth; }
            set
            {
                if (value != _FirstDevelopmentMonth)
                {
                    _FirstDevelopmentMonth = value;
                    Invalidate();
                }
            }
        }

        public int LenLastCalPeriod
        {
            get { return _LenLastCalPeriod; }
            set
            {
                if (value != _LenLastCalPeriod)
                {
                    _LenLastCalPeriod = value;
                    Invalidate();
                }
            }
        }

        public int LenExpoPeriods
        {
            get { return _LenExpoPeriods; }
            set
            {
                if (value != _LenExpoPeriods)
                {
                    _LenExpoPeriods = value;
                    Invalidate();
                }
            }
        }

        public int NumExpoPeriods
        {
            get { return _NumExpoPeriods; }
            set
            {
                if (value != _NumExpoPeriods)
                {
                    _NumExpoPeriods = value;
                    // The dummy arrays are sized by NumExpoPeriods and NumDevlPeriods, so they are
                    // dropped here and rebuilt at the new size. The other setters keep them
                    // because they do not affect their shape.
                    ClearDummyData();
                    Invalidate();
                }
            }
        }

        public int NumDevlPeriods
        {
            get { return _NumDevlPeriods; }
            set
            {
                if (value != _NumDevlPeriods)
                {
                    _NumDevlPeriods = value;
                    // Same as NumExpoPeriods: a new development count changes the dummy triangle's
                    // shape, so the arrays are cleared before the cache is marked stale.
                    ClearDummyData();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets the value of the <see cref="LabelInfo"/> property, which is a <see cref="RVMService.HeaderDates"/> object.
        /// </summary>
        /// <remarks>
        /// Class-level properties used to generate the value of this property:
        /// <see cref="ExposureType"/>
        /// <see cref="FirstExposurePeriodEndMonth"/>
        /// <see cref="FirstExposurePeriodYear"/>
        /// <see cref="LenDevlPeriods"/>
        /// <see cref="FirstDevelopmentMonth"/>
        /// <see cref="LenLastCalPeriod"/>
        /// <see cref="LenExpoPeriods"/>
        /// <see cref="NumExpoPeriods"/>
        /// <see cref="NumDevlPeriods"/>
        /// </remarks>
        public RVMService.HeaderDates LabelInfo
        {
            get
            {
                // Use cached value
                if (!_LabelInfo.HasValue)
                {
                    // These dummy values are allow label processing work without having
                    // to incur the expense of actually generating dummy triangle data
                    // for the purposes of label processing.
                    if (_dummyTriangle == null)
                    {
                        // Built only when missing, then reused across cache rebuilds until one of
                        // the two counts changes.
                        _dummyTriangle = ArrayDefault.GenerateJaggedTriangle(NumExpoPeriods, NumDevlPeriods);
                    }
                    if (_dummyColumn == null)
                    {
                        // One value per exposure period. The same array is shared by every
                        // per-period column field below.
                        _dummyColumn = ArrayDefault.GenerateJagged2D(NumExpoPeriods, 1);
                    }

                    // This is a local snapshot of the current state of all the inputs.
                    var segmentData = new RVMService.SegmentData
                    {
                        AsOfDate = "",
                        Cclm_CumTri = _dummyTriangle,
                        EarnedExposures = _dummyColumn,
                        EarnedPremiums = _dummyColumn,
                        ExposureType = this.ExposureType,
                        FirstExposurePeriodEndMonth = this.FirstExposurePeriodEndMonth,
                        FirstExposurePeriodYear = this.FirstExposurePeriodYear,
                        Incd_CumTri = _dummyTriangle,
                        LenDevlPeriods = this.LenDevlPeriods,
                        LenInitDevlPeriod = this.FirstDevelopmentMonth,
                        LenLastCalPeriod = this.LenLastCalPeriod,
                        LenExpoPeriods = this.LenExpoPeriods,
                        Oclm_CumTri = _dummyTriangle,
                        Paid_CumTri = _dummyTriangle,
                        Rclm_CumTri = _dummyTriangle,
                        SegmentName = "dummy",
                        UltClm = _dummyColumn,
                        UltExposures = _dummyColumn,
                        UltLoss = _dummyColumn,
                        UltPremiums = _dummyColumn,
                        WrittenExposures = _dummyColumn,
                        WrittenPremiums = _dummyColumn,
                        LobName = "",
                    };
                }

                return _LabelInfo.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Format string used by the x Axis for dates
        /// </summary>
        public string ExpFormatString => LabelInfo.DateTimeFormat;

        /// <summary>
        /// If HeaderDates has no AccDate, an all-zero array with one entry per exposure period is
        /// returned instead. For example, NumExpoPeriods = 10 gives ten zeros, so callers never get
        /// null.
        /// </summary>
        public double[] AccSerialDates => LabelInfo.AccDate ?? new double[NumExpoPeriods];

        public double[] CalSerialDates => LabelInfo.CalDate ?? new double[NumExpoPeriods];

        /// <summary>
        /// Development fallbacks are sized by NumDevlPeriods, not by the exposure count.
        /// </summary>
        public double[] DevPeriods => LabelInfo.DevDate ?? new double[NumDevlPeriods];

        #endregion

        private void ClearDummyData()
        {
            // Null is the signal for the LabelInfo getter to regenerate both arrays from the
            // current counts.
            _dummyTriangle = null;
            _dummyColumn = null;
        }


        private void Invalidate()
        {
            // A null cache means stale. The next read of LabelInfo takes the rebuild path.
            _LabelInfo = null;
            // An empty property name tells WPF bindings that every property changed. Derived
            // values such as ExpFormatString, AccSerialDates and DevPeriods are re-read without
            // being named one by one.
            NotifyPropertyChanged("");
        }

        /// <summary>
        /// Public event to notify listeners (e.g. views) a property has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Uses the dispatcher to raise a property changed event
        /// </summary>
        /// <param name="propName">The name of the property</param>
        protected void NotifyPropertyChanged(string propName)
        {
            // Queued asynchronously, so listeners run after the setter has returned. Setting
            // several properties in a row queues one notification per actual change.
            _dispatcher.BeginInvoke(
                (Action)(() =>
                {
                    // The event is read when the queued call runs, not when the value changed, so
                    // only handlers subscribed at that moment are called.
                    if(PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs(propName));
                }));
        }

        public LabelProcessor()
        {
            // Captures the dispatcher of the constructing thread, so every change notification is
            // raised on that thread. Create this object on the UI thread that owns the bound
            // views.
            _dispatcher = Dispatcher.CurrentDispatcher;
        }
    }
}
