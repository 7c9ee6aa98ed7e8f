/*
 * Turns the name/value pairs of a ValueInfoEnvelope into calculated results. DS parses the period
 * layout and as-of date into a DataStructure, and most processors build on it. Processors that
 * take input tags fetch them through FindValue, parse the stored Matlab-formatted strings with
 * ShapeConverter and TypeConverter, and usually hand them to a calculation object and return one
 * of its members. The private processors are reachable only through the public static Calculate
 * delegates at the end of the class. Many of them first call ProcessAllDependancies, which
 * recursively runs the Calculator of dependent DataMap items and stores each result in the
 * envelope, and they return null when that reports a failure.
 */
using System;
using System.Collections.Generic;
using Prirebex.Model.Interface;
using Belnevan.Client.BIL.BusinessLogic.UDF;
using Belnevan.Client.BIL.BusinessLogic.DataObjects;
using Belnevan.Client.Common;


namespace Belnevan.Client.BIL.BusinessLogic
{
    /// <summary>
    /// All members are static and there is no instance state. The only shared state touched here is
    /// the DataMap and ViewModelDataCache singletons and the dictionaries inside the envelope
    /// passed in.
    /// </summary>
    public class Calculations
    {
        /// <summary>
        /// Builds the period layout from nine values taken from the envelope: eight integer tags
        /// read through FindValue, plus the as-of date. Every call parses again from scratch, so
        /// each processor that needs the layout pays that cost and sees the envelope's current
        /// values.
        /// </summary>
        public static DataStructure DS(BusinessLogic.ValueInfoEnvelope VIE)
        {
            // One success flag per parsed value. Slots 0 to 7 are for the integer tags below, and
            // slots 8 and 9 are for the as-of month and year.
            bool[] tryParseValues = new bool[10];
            int nDevlPeriods = 10;   // We will allow for 10 in case expected is not found
            int nExpoPeriods = 10;   // We will allow for 10 in case expected is not found
            int LenDevlPeriods = 12;
            int LenExpoPeriods = 12;
            int LenInitDevlPeriod = 12;
            int FirstExposurePeriodEndMonth = 12;
            int FirstExposurePeriodYear = 2000;
            int LenLastCalPeriod = 12;

            // int.TryParse assigns its out argument on every call, writing 0 when the text is not
            // an integer, so the starting values above never reach the DataStructure. If FindValue
            // returns null, ToString throws here before any flag is recorded.
            tryParseValues[0] = int.TryParse(FindValue(VIE, "nDevlPeriods").ToString(), out nDevlPeriods);
            tryParseValues[1] = int.TryParse(FindValue(VIE, "nExpoPeriods").ToString(), out nExpoPeriods);
            tryParseValues[2] = int.TryParse(FindValue(VIE, "LenDevlPeriods").ToString(), out LenDevlPeriods);
            tryParseValues[3] = int.TryParse(FindValue(VIE, "LenExpoPeriods").ToString(), out LenExpoPeriods);
            tryParseValues[4] = int.TryParse(FindValue(VIE, "LenInitDevlPeriod").ToString(), out LenInitDevlPeriod);
            tryParseValues[5] = int.TryParse(FindValue(VIE, "FirstExposurePeriodEndMonth").ToString(), out FirstExposurePeriodEndMonth);
            tryParseValues[6] = int.TryParse(FindValue(VIE, "FirstExposurePeriodYear").ToString(), out FirstExposurePeriodYear);
            tryParseValues[7] = int.TryParse(FindValue(VIE, "LenLastCalPeriod").ToString(), out LenLastCalPeriod);


            // AsOfDate is the only value with an explicit missing check. It is expected as a month
            // and a year joined by an underscore.
            object AsOfDateObj = FindValue(VIE, "AsOfDate");
            if (AsOfDateObj == null)
            {
                throw new Exception("AsOfDate is missing but is required for calculations ");
            }

            // Example: 6_2010 splits into 6 and 2010. Text with no underscore, or with more than
            // one, gives a length other than 2 and is rejected.
            string[] AsOfDateParts = AsOfDateObj.ToString().Split('_');
            if (AsOfDateParts.Length != 2)
            {
                throw new Exception("AsOfDate is incorrectly formatted for calculations ");
            }

            int AsOfDateMonth = 12;
            int AsOfDateYear = 2009;
            // A month or year that fails to parse becomes 0. The DaysInMonth and DateTime calls
            // below then throw ArgumentOutOfRangeException, as they also do for a month outside 1
            // to 12.
            tryParseValues[8] = int.TryParse(AsOfDateParts[0], out AsOfDateMonth);
            tryParseValues[9] = int.TryParse(AsOfDateParts[1], out AsOfDateYear);

            // The date is pinned to the last day of the given month. For example, month 6 gives
            // day 30, and month 2 of a leap year gives day 29.
            DateTime AsOfDate = new DateTime(AsOfDateYear, AsOfDateMonth, DateTime.DaysInMonth(AsOfDateYear, AsOfDateMonth));


            // This check runs after the date is built, so an unparsable month or year surfaces as
            // the DateTime exception rather than this message. The index in the message maps to
            // the flag slots described at tryParseValues.
            for (int i = 0; i <=8 ; i++)
            {
                if (!tryParseValues[i])
                {
                    throw new Exception("A parameter for functions was not parsed into the expected type successfully; Index number: " + i);
                }
            }
            
            // Argument order must match the DataStructure constructor exactly. Eight of the nine
            // arguments are plain ints, so a swap would still compile.
            DataStructure DS = new DataStructure(nDevlPeriods,
                                                 nExpoPeriods,
                                                 LenDevlPeriods,
                                                 LenExpoPeriods,
                                                 LenInitDevlPeriod,
                                                 FirstExposurePeriodEndMonth,
                                                 FirstExposurePeriodYear,
                                                 LenLastCalPeriod,
                                                 AsOfDate);

            return DS;
        }

        /// <summary>
        /// A tag present in the LOB pairs takes precedence over a global pair with the same name;
        /// the global dictionary is indexed only when the LOB dictionary lacks the key. The value
        /// returned is MatlabFormattedValue, not the GUIFormattedValue that ProcessDependancies
        /// writes.
        /// </summary>
        public static object FindValue(BusinessLogic.ValueInfoEnvelope VIE, string MatlabTagName, bool WhenMissingCheckDefaults = true)
        {
            return VIE.LOBNameValuePairs.ContainsKey(MatlabTagName) ? VIE.LOBNameValuePairs[MatlabTagName].MatlabFormattedValue : VIE.GlobalNameValuePairs[MatlabTagName].MatlabFormattedValue;
        }

        /// <summary>
        /// Delegates to AsOfDateModule and formats the result with the current culture's short date
        /// pattern d. Any exception from the module or from formatting yields an empty string
        /// instead of propagating.
        /// </summary>
        public static string AsOfDate(int firstExpMo, int firstExpYr, int numDev, int lenDev)
        {
            try
            {
                DateTime asOfDate = Belnevan.Client.BIL.BusinessLogic.UDF.AsOfDateModule.AsOfDate(firstExpMo, firstExpYr, numDev, lenDev);
                return asOfDate.ToString("d");
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Any exception from DataTotalModuleDirect is swallowed and returned as NaN. Callers
        /// therefore test the result with double.IsNaN rather than catching.
        /// </summary>
        public static double DATA_TOTAL_DIRECT(double[] data)
        {
            try
            {
                return Belnevan.Client.BIL.BusinessLogic.UDF.DataTotalModuleDirect.Data(data);
            }
            catch
            {
                return double.NaN;
            }
        }
        /// <summary>
        /// Returns devAges of a freshly parsed DataStructure. Like the other layout-only
        /// processors, it uses no dependent tags and skips ProcessAllDependancies.
        /// </summary>
        private static object DevAgeProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            DataStructure ds = DS(VIE);

            return ds.devAges;
        }

        /// <summary>
        /// The cached Y dimension from the ViewModelDataCache singleton is passed as the second
        /// DevAgeIncremTable argument. The result therefore depends on view state set elsewhere,
        /// not only on the envelope.
        /// </summary>
        private static object DevAgeIncrProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            int xdim = ViewModelDataCache.Instance.MyYDim;


            DevAgeIncremTable devAgeIncremTable = new DevAgeIncremTable(DS(VIE), xdim);
            return devAgeIncremTable.devAgeIncremTable;
        }

        private static object DevAgeToAgeProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            return DS(VIE).devAgeToAgeLabels;
        }


        /// <summary>
        /// Totals the data of the first dependent tag without running ProcessAllDependancies. That
        /// tag's value must already be present in the envelope when this runs.
        /// </summary>
        private static object DataTotalProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            // find the dependant tag to use in the formatting call

            // pass it through the type converter and find shape converter
            
            #region Conversion
            string dependancyName = VIE.RequestItem.AdditionalParms.DependentTags[0];

            // ShapeConverter parses the stored string into a shaped value. TypeConverter then
            // converts its elements to double, and here the result must be assignable to a
            // two-dimensional array at run time.
            var returnVal = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependancyName, false).ToString()); // We know this type is a matlabstring to begin with
            double[,] totalData = TypeConverter.ConvertTypes(returnVal, typeof(double));
            #endregion

            return DataTotalModule.Data(totalData);
        }

        private static object DevAgeToSuitProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            DevLabelsToSuit DevSuit = new DevLabelsToSuit(DS(VIE), 1);
            return DevSuit.devs;
        }

        /// <summary>
        /// Column headers combine five fixed statistic titles with the percentile list read from
        /// the first dependent tag. No dependency recalculation is done first.
        /// </summary>
        private static object PercColHeaderProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            // find the dependant tag to use in the formatting call

            string dependancyName = VIE.RequestItem.AdditionalParms.DependentTags[0];

            var returnVal = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependancyName, false).ToString()); // We know this type is a matlabstring to begin with
            // The converted value is assigned to a one-dimensional double array, so the stored
            // string must shape to a vector.
            double[] percentiles = TypeConverter.ConvertTypes(returnVal, typeof(double));

            Titles colHeadings = new Titles(new List<string> { "Mean", "Standard Error", "Coefficient of Variation", "Minimum", "Maximum" });

            PercentCols percentColHeaders = new PercentCols(percentiles, colHeadings);
            return percentColHeaders.colHeaders;


        }

        private static object ExpDateProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            return DS(VIE).expDatesDisplay;
        }


        /// <summary>
        /// Returns the same expDatesDisplay as ExpDateProcessor. The two are registered under
        /// different delegates, EXPDATE and LINK_EXPOSURE.
        /// </summary>
        private static object LinkExposureProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {         
            return DS(VIE).expDatesDisplay;
        }



        private static object PeriodProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            return DS(VIE).perNo; 
        }

        /// <summary>
        /// Exposure labels paired with the single title Total. ExpDateTotsProcessor below does the
        /// same with eight titles.
        /// </summary>
        private static object ExpDateTotProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            Titles columnHeadingTitles = new Titles(new List<string> { "Total" });

            ExpLabels expLabelTitles = new ExpLabels(DS(VIE),columnHeadingTitles);
            return expLabelTitles.ExposureLabelsWithTitles;
        }

        private static object ExpDateTotsProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            Titles columnHeadingTitles = new Titles(new List<string> { "Total", "Normal %iles", "Lognormal %iles", "Gamma %iles", "TVaR", "Normal TVaR", "Lognormal TVaR", "Gamma TVaR" });

            ExpLabels expLabelTitles = new ExpLabels(DS(VIE), columnHeadingTitles);
            return expLabelTitles.ExposureLabelsWithTitles;
        }


        /// <summary>
        /// Unlike DevAgeIncrProcessor, this reads the cached X dimension. Dependent tags 2 and 3
        /// are used as literal text, not looked up: tag 2 goes through Convert.ToBoolean, which
        /// accepts True or False in any case and throws FormatException otherwise, and tag 3
        /// becomes the only column title.
        /// </summary>
        private static object ExpdateExtrapWTotalProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            int xdim =  ViewModelDataCache.Instance.MyXDim;

            bool AddLyrIfSeries2LcvExtrap = Convert.ToBoolean(VIE.RequestItem.AdditionalParms.DependentTags[2]);
            List<string> HeaderLabels = new List<string> { };
            HeaderLabels.Add(VIE.RequestItem.AdditionalParms.DependentTags[3]);

            DataStructure ds = DS(VIE);
            Titles columnTitles = new Titles(HeaderLabels);

            ExtrapHeader expolabels = new ExtrapHeader(ds, AddLyrIfSeries2LcvExtrap, columnTitles, xdim);
            return expolabels.expDates;
        }

        /// <summary>
        /// Builds a trend index from the first dependent tag's column and the period layout, after
        /// recalculating dependencies. Returns null when any dependency pass fails.
        /// </summary>
        private static object TrendIndexProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            if (ProcessAllDependancies(VIE))
            {
                // find the dependant tag to use in the formatting call

                string dependancyName = VIE.RequestItem.AdditionalParms.DependentTags[0];

                // pass it through the type converter and find shape converter

                var returnVal = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependancyName, false).ToString()); // We know this type is a matlabstring to begin with


                // DataColumn wraps the converted values, and its dcol member is what TrendIndex
                // receives.
                DataColumn target = new DataColumn(TypeConverter.ConvertTypes(returnVal, typeof(double)));


                DataStructure ds = DS(VIE);
            
                TrendIndex trnd = new TrendIndex(target.dcol, ds);
                return trnd.trendIndx;
            }

            return null;
        }

        /// <summary>
        /// Returns the link ratios of the triangle read from the first dependent tag. As in every
        /// processor here that builds a LossTriangle, false is passed as the second constructor
        /// argument.
        /// </summary>
        private static object LinkRatiosProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            if (ProcessAllDependancies(VIE))
            {
                // find the dependant tag to use in the formatting call

                string dependancyName = VIE.RequestItem.AdditionalParms.DependentTags[0];

                DataStructure ds = DS(VIE);

                // pass it through the type converter and find shape converter

                var returnVal = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependancyName, false).ToString()); // We know this type is a matlabstring to begin with

                LossTriangle linkratio = new LossTriangle(TypeConverter.ConvertTypes(returnVal, typeof(double)), false, ds);

                return linkratio.linkRatios;
            }


            return null;
        }

        private static object AveLinkRatioProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            if (ProcessAllDependancies(VIE))
            {
                // find the dependant tag to use in the formatting call

                string dependancyName = VIE.RequestItem.AdditionalParms.DependentTags[0];

                DataStructure ds = DS(VIE);

                // pass it through the type converter and find shape converter

                var returnVal = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependancyName, false).ToString()); // We know this type is a matlabstring to begin with

                // Both averages come from one AverageLinkRatios object, built with null as its
                // second argument.
                AverageLinkRatios avelinkratios = new AverageLinkRatios(new LossTriangle(TypeConverter.ConvertTypes(returnVal, typeof(double)), false, ds), null);
                double[] avelinkratiosForLRT = avelinkratios.VWAforLRT;
                double[] avelinkratiosForUlt = avelinkratios.VolumeWeightedAverageToUltimate;

                // Any value other than true selects VolumeWeightedAverageToUltimate.
                return (VIE.RequestItem.AdditionalParms.IsIncremental == true) ? avelinkratiosForLRT : avelinkratiosForUlt;
            }
                        
            return null;
        }

        /// <summary>
        /// Reads two triangles, from the first and second dependent tags, laid out by the same
        /// DataStructure. Returns the cumulative case triangle combining them.
        /// </summary>
        private static object CaseProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            
            
            if (ProcessAllDependancies(VIE))
            {
                // find the dependant tag to use in the formatting call

                string dependancyName = VIE.RequestItem.AdditionalParms.DependentTags[0];
                string caseDev = VIE.RequestItem.AdditionalParms.DependentTags[1];

                DataStructure ds = DS(VIE);

                // pass it through the type converter and find shape converter

                var returnVal = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependancyName, false).ToString()); // We know this type is a matlabstring to begin with
                LossTriangle addTri = new LossTriangle(TypeConverter.ConvertTypes(returnVal, typeof(double)), false, ds);

                var caseReserveValue = ShapeConverter.MatlabStringToShape(FindValue(VIE, caseDev, false).ToString()); // We know this type is a matlabstring to begin with
                LossTriangle caseTri = new LossTriangle(TypeConverter.ConvertTypes(caseReserveValue, typeof(double)), false, ds);


                // Order matters: the first tag's triangle is the first argument and the second
                // tag's triangle is the second.
                CaseReserveTriangle caseCum = new CaseReserveTriangle(addTri, caseTri);
                
                return caseCum.CaseCumTri;
                
            }

            return null;
            
        }

        /// <summary>
        /// Uses the same inputs as CaseProcessor. IsPaid chooses between the ratio to previous paid
        /// and the ratio to previous incurred, and any value other than true gives the incurred
        /// ratio.
        /// </summary>
        private static object CaseToLossProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            if (ProcessAllDependancies(VIE))
            {
                 // find the dependant tag to use in the formatting call

                string dependancyName = VIE.RequestItem.AdditionalParms.DependentTags[0];
                string cumDependancy = VIE.RequestItem.AdditionalParms.DependentTags[1];

                DataStructure ds = DS(VIE);

                // pass it through the type converter and find shape converter

                var returnVal = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependancyName, false).ToString()); // We know this type is a matlabstring to begin with
                LossTriangle addTri = new LossTriangle(TypeConverter.ConvertTypes(returnVal, typeof(double)), false, ds);

                var caseCumReserveValue = ShapeConverter.MatlabStringToShape(FindValue(VIE, cumDependancy, false).ToString()); // We know this type is a matlabstring to begin with
                LossTriangle caseTri = new LossTriangle(TypeConverter.ConvertTypes(caseCumReserveValue, typeof(double)), false, ds);

                
                CaseReserveTriangle caseCum = new CaseReserveTriangle(addTri, caseTri);
                double[,] casetoPaidDev = caseCum.RatioCaseToPrevPaid;
                double[,] casetoIncDev = caseCum.RatioCaseToPrevIncd;

               
                return (VIE.RequestItem.AdditionalParms.IsPaid == true) ? casetoPaidDev : casetoIncDev;
                
            }

            return null;
        }
    
        /// <summary>
        /// Averages the unpaid matrix from the first dependent tag. This is one of the few
        /// dependency-checking processors that needs no period layout.
        /// </summary>
        private static object SelectedTotalUnpaidProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            if (ProcessAllDependancies(VIE))
            {
                // find the dependant tag to use in the formatting call

                string dependancyName = VIE.RequestItem.AdditionalParms.DependentTags[0];

                // pass it through the type converter and find shape converter

                var returnVal = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependancyName, false).ToString()); // We know this type is a matlabstring to begin with
                double[,] unpaidData = TypeConverter.ConvertTypes(returnVal, typeof(double));
                
                InitialSelectedAverage AveSelected = new InitialSelectedAverage(unpaidData);
                return AveSelected.SelectedTotalUnpaidAverage;
            }
            return null;


        }

        /// <summary>
        /// Returns incrTArray of the triangle built from the first dependent tag's matrix.
        /// </summary>
        private static object IncremTriProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            if (ProcessAllDependancies(VIE))
            {
                string dependantTag = VIE.RequestItem.AdditionalParms.DependentTags[0];

                // pass it through the type converter and find shape converter

                var dependantData = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag, false).ToString()); // We know this type is a matlabstring to begin with
                double[,] dependantArray = TypeConverter.ConvertTypes(dependantData, typeof(double));

                
                DataStructure ds = DS(VIE);
                LossTriangle incr = new LossTriangle(dependantArray, false, ds);

                return incr.incrTArray;
                
                
            }
            return null;
            
        }

        /// <summary>
        /// Public wrapper over CumulateTri with no exception handling, unlike AsOfDate and
        /// DATA_TOTAL_DIRECT, so failures propagate to the caller.
        /// </summary>
        public static double[,] Cum_Tri(double[,] IncremTri)
        {
            return Belnevan.Client.BIL.BusinessLogic.UDF.CumulateTri.cumulateTri(IncremTri);
        }

        /// <summary>
        /// Needs at least five dependent tags, in a fixed order: target column, effective count
        /// column, shape, scale and method name. This returns Percentile_1;
        /// DistPercentileUProcessor reads the same inputs and returns Percentile_2.
        /// </summary>
        private static object DistPercentileLProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {

            if (ProcessAllDependancies(VIE))
            {
                string dependantTag1 = VIE.RequestItem.AdditionalParms.DependentTags[0];
                string dependantTag2 = VIE.RequestItem.AdditionalParms.DependentTags[1];
                string dependantTag3 = VIE.RequestItem.AdditionalParms.DependentTags[2];
                string dependantTag4 = VIE.RequestItem.AdditionalParms.DependentTags[3];
                string dependantTag5 = VIE.RequestItem.AdditionalParms.DependentTags[4];

                var returnVal1 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag1, false).ToString());
                DataColumn target = new DataColumn(TypeConverter.ConvertTypes(returnVal1, typeof(double)));
                var returnVal2 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag2, false).ToString());
                DataColumn effcnt = new DataColumn(TypeConverter.ConvertTypes(returnVal2, typeof(double)));
                var returnVal3 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag3, false).ToString());
                // Tags 3 and 4 must shape to single values, since the converted results are
                // assigned to double.
                double t_shape = TypeConverter.ConvertTypes(returnVal3, typeof(double));
                var returnVal4 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag4, false).ToString());
                double s_scale = TypeConverter.ConvertTypes(returnVal4, typeof(double));
                var returnVal5 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag5, false).ToString());
                // The method tag converts to a string rather than a number.
                string method = TypeConverter.ConvertTypes(returnVal5, typeof(string));

                AprioriPercentile appt = new AprioriPercentile(target.dcol, effcnt.dcol, t_shape, s_scale, method);
                
                return appt.Percentile_1;
            }

            return null;
        }

        private static object DistPercentileUProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            if (ProcessAllDependancies(VIE))
            {
                string dependantTag1 = VIE.RequestItem.AdditionalParms.DependentTags[0];
                string dependantTag2 = VIE.RequestItem.AdditionalParms.DependentTags[1];
                string dependantTag3 = VIE.RequestItem.AdditionalParms.DependentTags[2];
                string dependantTag4 = VIE.RequestItem.AdditionalParms.DependentTags[3];
                string dependantTag5 = VIE.RequestItem.AdditionalParms.DependentTags[4];

                var returnVal1 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag1, false).ToString());
                DataColumn target = new DataColumn(TypeConverter.ConvertTypes(returnVal1, typeof(double)));
                var returnVal2 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag2, false).ToString());
                DataColumn effcnt = new DataColumn(TypeConverter.ConvertTypes(returnVal2, typeof(double)));
                var returnVal3 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag3, false).ToString());
                double t_shape = TypeConverter.ConvertTypes(returnVal3, typeof(double));
                var returnVal4 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag4, false).ToString());
                double s_scale = TypeConverter.ConvertTypes(returnVal4, typeof(double));
                var returnVal5 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag5, false).ToString());
                string method = TypeConverter.ConvertTypes(returnVal5, typeof(string));

                AprioriPercentile appt = new AprioriPercentile(target.dcol, effcnt.dcol, t_shape, s_scale, method);
                return appt.Percentile_2;

            }
        return null;
        }


        /// <summary>
        /// Scalar counterpart of DistPercentileLProcessor, where target and effective count are
        /// single values. Because of the early returns, the shape, scale and method tags are read
        /// only when the target is a number and the count is nonzero.
        /// </summary>
        private static object TFDistPercentileLProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            if (ProcessAllDependancies(VIE))
            {
                string dependantTag1 = VIE.RequestItem.AdditionalParms.DependentTags[0];
                string dependantTag2 = VIE.RequestItem.AdditionalParms.DependentTags[1];
                string dependantTag3 = VIE.RequestItem.AdditionalParms.DependentTags[2];
                string dependantTag4 = VIE.RequestItem.AdditionalParms.DependentTags[3];
                string dependantTag5 = VIE.RequestItem.AdditionalParms.DependentTags[4];
                
                var returnVal1 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag1, false).ToString());
                double qt_Target = TypeConverter.ConvertTypes(returnVal1, typeof(double));

                // A NaN target returns NaN boxed as a double. This differs from the null returned
                // when the dependency pass fails.
                if (double.IsNaN(qt_Target))
                    return double.NaN;

                var returnVal2 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag2, false).ToString());
                double effectiveCount = TypeConverter.ConvertTypes(returnVal2, typeof(double));

                // With a zero effective count the target itself is the result. For example, a
                // target of 150 with count 0 returns 150 without building a TFPercentile.
                if (effectiveCount == 0)
                {
                    return qt_Target;
                }

                var returnVal3 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag3, false).ToString());
                double t_shape = TypeConverter.ConvertTypes(returnVal3, typeof(double));
                var returnVal4 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag4, false).ToString());
                double s_scale = TypeConverter.ConvertTypes(returnVal4, typeof(double));
                var returnVal5 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag5, false).ToString());
                string method = TypeConverter.ConvertTypes(returnVal5, typeof(string));

                TFPercentile tf = new TFPercentile(qt_Target, effectiveCount, t_shape, s_scale, method);
                return tf.Percentile_1;


            }
            return null;
        }

        /// <summary>
        /// Follows the same steps and early returns as TFDistPercentileLProcessor, but returns
        /// Percentile_2.
        /// </summary>
        private static object TFDistPercentileUProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {

            if (ProcessAllDependancies(VIE))
            {
                string dependantTag1 = VIE.RequestItem.AdditionalParms.DependentTags[0];
                string dependantTag2 = VIE.RequestItem.AdditionalParms.DependentTags[1];
                string dependantTag3 = VIE.RequestItem.AdditionalParms.DependentTags[2];
                string dependantTag4 = VIE.RequestItem.AdditionalParms.DependentTags[3];
                string dependantTag5 = VIE.RequestItem.AdditionalParms.DependentTags[4];

                var returnVal1 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag1, false).ToString());
                double qt_Target = TypeConverter.ConvertTypes(returnVal1, typeof(double));

                if (double.IsNaN(qt_Target))
                    return double.NaN;

                var returnVal2 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag2, false).ToString());
                double effectiveCount = TypeConverter.ConvertTypes(returnVal2, typeof(double));

                if (effectiveCount == 0)
                {
                    return qt_Target;
                }

                var returnVal3 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag3, false).ToString());
                double t_shape = TypeConverter.ConvertTypes(returnVal3, typeof(double));
                var returnVal4 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag4, false).ToString());
                double s_scale = TypeConverter.ConvertTypes(returnVal4, typeof(double));
                var returnVal5 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependantTag5, false).ToString());
                string method = TypeConverter.ConvertTypes(returnVal5, typeof(string));

                TFPercentile tf = new TFPercentile(qt_Target, effectiveCount, t_shape, s_scale, method);
                return tf.Percentile_2;
            }
            return null;
        }

        /// <summary>
        /// First builds latestDevs, the list of period counts used for each row of the
        /// volume-weighted matrix. It then runs the matrix over the triangle from the first
        /// dependent tag, with a weight read from the second.
        /// </summary>
        private static object VolWtdMatrixProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {
            if (ProcessAllDependancies(VIE))
            {
                int i;
                int j = 1; // this is because we have ALL periods and one for the cal AY

                // Labels are ["All Periods" "Latest " tostr(dp-2) "Latest " tostr(dp-4) ... other periods .... "All Weighted" "CDF to Ult."];

                DataStructure ds = DS(VIE);

                int numExposures = ds.numexp;

                // latestDevs starts with a 0 entry for the all-periods row, and j tracks its
                // length.
                int[] latestDevs = new int[]{0};

                if (numExposures == double.NaN)
                return double.NaN;
                
                // i steps down by 2 from numexp - 3 while it stays above 2, and a closing 0 is
                // appended afterwards. With numexp 10, i takes 7, 5 and 3, giving {0, 7, 5, 3, 0};
                // with numexp 5 or fewer the loop never runs and the result is {0, 0}.
                for (i = numExposures - 3; i > 2; i = i - 2)
                {
                    j++;
                    // Array.Resize grows the array by one element per pass and keeps the existing
                    // entries.
                    Array.Resize(ref latestDevs, j);
                    latestDevs[j - 1] = i;
                    
                }

                j++;
                Array.Resize(ref latestDevs, j);
                latestDevs[j - 1] = 0;


                string dependencyName = VIE.RequestItem.AdditionalParms.DependentTags[0];
                var returnParam = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependencyName, false).ToString()); // We know this type is a matlabstring to begin with
                double[,] incremData = TypeConverter.ConvertTypes(returnParam, typeof(double));
                LossTriangle incremTri = new LossTriangle(incremData, false, ds);
                
                
                
                string dependencyName2 = VIE.RequestItem.AdditionalParms.DependentTags[1];
                // When the second tag is null or empty, the text 1.0 is used as the tag name
                // passed to FindValue.
                if (string.IsNullOrEmpty(dependencyName2))
                    dependencyName2 = "1.0";
                var returnParam2 = ShapeConverter.MatlabStringToShape(FindValue(VIE, dependencyName2, false).ToString()); // We know this type is a double to begin with
                double weightParam = TypeConverter.ConvertTypes(returnParam2, typeof(double));


                VolWtdAverageLinkRatioMatrix volWtdLR = new VolWtdAverageLinkRatioMatrix(incremTri, latestDevs, weightParam);
                return volWtdLR.VolumeWeightedAverage;
 
            }
            return null;
        }

        /// <summary>
        /// Produces the row labels matching VolWtdMatrixProcessor, using the same loop over numexp
        /// so each Latest label carries the same i as the matching latestDevs entry. With numexp 10
        /// the labels are All Periods, Latest 7, Latest 5, Latest 3, Selected and CDF to Ult.: six
        /// labels against five latestDevs entries.
        /// </summary>
        private static object VolWtdLabelsProcessor(BusinessLogic.ValueInfoEnvelope VIE)
        {

            int i;
            int j = 1; // this is because we have ALL periods and one for the cal AY

            // Labels are ["All Periods" "Latest " tostr(dp-2) "Latest " tostr(dp-4) ... other periods .... "All Weighted" "CDF to Ult."];

            DataStructure ds = DS(VIE);
            int numExposures = ds.numexp;
            

            string[] Labels = new string[1] { "All Periods" };

            if (numExposures == double.NaN)
            return double.NaN;
            
            for (i = numExposures - 3; i > 2; i = i - 2)
            {
                j++;
                Array.Resize(ref Labels, j);
                Labels[j - 1] = "Latest " + i;
            }

            // j grows by 2 to make room for the two closing labels, which are written at the last
            // two positions.
            j = j+2;
            Array.Resize(ref Labels, j);
            Labels[j - 2] = "Selected ";
            Labels[j - 1] = "CDF to Ult.";

            return Labels;

        }

        
        #region Helper Methods
        /// <summary>
        /// Runs ProcessDependancies once per dependent tag of the request, each pass rooted at that
        /// tag's DataMap item. All passes share one clone of the envelope, so RequestItem and
        /// OriginatingInfo reassignments made during the recursion land on the clone. The caller's
        /// VIE keeps the RequestItem whose DependentTags it reads next.
        /// </summary>
        private static bool ProcessAllDependancies(BusinessLogic.ValueInfoEnvelope VIE)
        {
            // calculate all dependancies recursively
            bool success = true;
            DataMap datamap = DataMap.Instance;
            BusinessLogic.ValueInfoEnvelope teammate = VIE.Clone();

            for (int ctr = 0; ctr < VIE.RequestItem.AdditionalParms.DependentTags.Count; ctr++)
            {
                // A failed pass only clears the flag. The remaining tags are still processed, and
                // false is returned once the loop ends.
                if (!ProcessDependancies(datamap[VIE.RequestItem.AdditionalParms.DependentTags[ctr]],
                                               teammate))
                    success = false;
            }

            return success;
        }

        /// <summary>
        /// Works depth-first: every dependent of the envelope's current RequestItem is processed
        /// before RootItem itself is calculated. Recursive calls catch their own exceptions and
        /// their returned flag is ignored, so only an exception at this level makes the result
        /// false.
        /// </summary>
        private static bool ProcessDependancies(DataMap.DataMapItem RootItem, BusinessLogic.ValueInfoEnvelope VIE)
        {
                try
                {
                    if (VIE.RequestItem.AdditionalParms != null)
                    {


                        // foreach evaluates DependentTags once, before the body reassigns
                        // VIE.RequestItem. Iteration therefore continues over the starting list
                        // even though VIE then points at a different item.
                        foreach (string dependantTag in VIE.RequestItem.AdditionalParms.DependentTags)
                        {
                            DataMap.DataMapItem dependantDMItem = Belnevan.Client.BIL.BusinessLogic.DataMap.Instance[dependantTag];

                            // This is the same envelope object, not a copy. The OriginatingInfo
                            // and RequestItem writes below are visible to later iterations and to
                            // this method's caller.
                            BusinessLogic.ValueInfoEnvelope dependantVIE = VIE;

                            dependantVIE.OriginatingInfo = new ValueInfo(ValueShape.ScalarObject, typeof(Object), null, null, null);
                            dependantVIE.RequestItem = dependantDMItem;

                            ProcessDependancies(dependantVIE.RequestItem, dependantVIE);
                        }
                    }

                    // Items that are not calculated are only walked for their dependents, and no
                    // value is stored for them.
                    if (RootItem.IsCalculated)
                    {
                        // RequestItem is set to RootItem before the call because the processors in
                        // this class read their DependentTags and flags from VIE.RequestItem.
                        VIE.RequestItem = RootItem;
                        object returnData = RootItem.Calculator(VIE);


                        SymbolEntry MyEntry = null;
                        // The result is stored in the LOB entry for the item's tag. If none
                        // exists, a SymbolEntry with empty strings around the tag name is created
                        // and added; on an existing entry, only GUIFormattedValue is replaced.
                        if (VIE.LOBNameValuePairs.ContainsKey(VIE.RequestItem.MatlabTagName))
                        {
                            MyEntry = VIE.LOBNameValuePairs[VIE.RequestItem.MatlabTagName];
                        }
                        else
                        {
                            MyEntry = new SymbolEntry("",VIE.RequestItem.MatlabTagName, "");
                            VIE.LOBNameValuePairs.Add(VIE.RequestItem.MatlabTagName, MyEntry);
                        }

                        MyEntry.GUIFormattedValue = returnData;

                    }
                    return true;
                }
                catch (System.Exception ex)
                {
                    // The exception is reported, not rethrown. The false return tells the caller
                    // that this pass failed.
                    Belnevan.Client.Common.ErrorHandler.Report("Failed to calculate dependancies", ex);
                }
            return false;
        }
    
  
        #endregion

        /// <summary>
        /// Public entry points for the private processors above; each field wraps exactly one
        /// processor in a Calculate delegate.
        /// </summary>
        public static Calculate DEVAGE = new Calculate(DevAgeProcessor);

        public static Calculate DEVAGEINCR = new Calculate(DevAgeIncrProcessor);

        public static Calculate DEV_AGETOAGE = new Calculate(DevAgeToAgeProcessor);

        public static Calculate DATA_TOTAL = new Calculate(DataTotalProcessor);

        public static Calculate DEV_AGETOSUIT = new Calculate(DevAgeToSuitProcessor);

        public static Calculate PERCCOLHEADER = new Calculate(PercColHeaderProcessor);

        public static Calculate EXPDATE = new Calculate(ExpDateProcessor);

        public static Calculate LINK_EXPOSURE = new Calculate(LinkExposureProcessor);

        public static Calculate PERIOD = new Calculate(PeriodProcessor);


        public static Calculate EXPDATE_TOTAL = new Calculate(ExpDateTotProcessor);

        public static Calculate EXPDATE_TOTALS = new Calculate(ExpDateTotsProcessor);

        public static Calculate EXPDATE_EXTRAP_TOTAL = new Calculate(ExpdateExtrapWTotalProcessor);

        public static Calculate TREND_INDEX = new Calculate(TrendIndexProcessor);

        public static Calculate LINKRATIOS = new Calculate(LinkRatiosProcessor);

        public static Calculate AVE_LINK_RATIO = new Calculate(AveLinkRatioProcessor);

        public static Calculate CASE_CUMTRI = new Calculate(CaseProcessor);

        public static Calculate CASE_TO_LOSS = new Calculate(CaseToLossProcessor);

        public static Calculate SELECTED_TOTAL_UNPAID = new Calculate(SelectedTotalUnpaidProcessor);

        public static Calculate INCREM_TRI = new Calculate(IncremTriProcessor);

        public static Calculate DIST_PERCENTILE_L = new Calculate(DistPercentileLProcessor);

        public static Calculate DIST_PERCENTILE_U = new Calculate(DistPercentileUProcessor);

        public static Calculate TF_DIST_PERCENTILE_L = new Calculate(TFDistPercentileLProcessor);

        public static Calculate TF_DIST_PERCENTILE_U = new Calculate(TFDistPercentileUProcessor);

        public static Calculate VOLWTDAVE_MATRIX = new Calculate(VolWtdMatrixProcessor);

        public static Calculate VOLWTDAVE_LABELS = new Calculate(VolWtdLabelsProcessor);

        /// <summary>
        /// Signature shared by every processor: the envelope goes in and an untyped result comes
        /// out. The dependency-checking processors use null to signal a failed recalculation.
        /// </summary>
        public delegate object Calculate(BusinessLogic.ValueInfoEnvelope VIE);
         
    }
}
