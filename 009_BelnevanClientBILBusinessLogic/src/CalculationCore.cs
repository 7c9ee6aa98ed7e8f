/*
 * Holds the settings that describe a data structure as integer properties. StructureChanged turns
 * them into an accounting date and a UDF.DataStructure, stored in ActiveDS. The processor methods
 * then hand ActiveDS and caller arrays to UDF calculation classes (LossTriangle,
 * AverageLinkRatios, AprioriPercentile and others) and return one result member. Callers set the
 * properties first and then call StructureChanged. Until then, several processors return null
 * because ActiveDS is still null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Belnevan.Client.BIL.BusinessLogic.UDF;
using MathNet.Numerics.Distributions;

namespace Belnevan.Client.BIL.BusinessLogic
{
    public class CalculationCore
    {

        int _nDev = 0;
        public int NDev
        {
            get { return _nDev; }
            set { _nDev = value; }
        }

        int _nExp = 0;
        public int NExp
        {
            get { return _nExp; }
            set { _nExp = value; }
        }
        int _nLDev = 0;
        public int NLDev
        {
            get { return _nLDev; }
            set { _nLDev = value; }
        }
        int _nLExp = 0;
        public int NLExp
        {
            get { return _nLExp; }
            set { _nLExp = value; }
        }
        int _nLIntDev = 0;
        public int NLIntDev
        {
            get { return _nLIntDev; }
            set { _nLIntDev = value; }
        }
        int _nFExpPerMo = 0;
        public int NFExpPerMo
        {
            get { return _nFExpPerMo; }
            set { _nFExpPerMo = value; }
        }
        int _nFExpPerYr = 0;
        public int NFExpPerYr
        {
            get { return _nFExpPerYr; }
            set { _nFExpPerYr = value; }
        }
        int _nLIntCal = 0;
        public int NLIntCal
        {
            get { return _nLIntCal; }
            set { _nLIntCal = value; }
        }
        int _nAccntDate_Mo = 0;
        public int NAccntDate_Mo
        {
            get { return _nAccntDate_Mo; }
            set { _nAccntDate_Mo = value; }
        }
        int _nAccntDate_Yr = 0;
        public int NAccntDate_Yr
        {
            get { return _nAccntDate_Yr; }
            set { _nAccntDate_Yr = value; }
        }
        /// <summary>
        /// Has a public setter, but StructureChanged overwrites it from NAccntDate_Yr and
        /// NAccntDate_Mo on every call.
        /// </summary>
        DateTime _AccntDate;
        public DateTime AccntDate
        {
            get { return _AccntDate; }
            set { _AccntDate = value; }
        }
        /// <summary>
        /// Only StructureChanged assigns this, because the setter is private. The processors that
        /// check it treat null as "no structure built yet".
        /// </summary>
        UDF.DataStructure _ActiveDS=null;
        public Belnevan.Client.BIL.BusinessLogic.UDF.DataStructure ActiveDS
        {
            get { return _ActiveDS; }
            private set { _ActiveDS = value; }
        }

        /// <summary>
        /// Left and Right are aliases with the same underlying values as LOWER and UPPER, so a
        /// switch on UPPER/LOWER also handles them.
        /// </summary>
        public enum PercentilType { UPPER = 0, LOWER = 1, Left = LOWER, Right = UPPER }; 




        /// <summary>
        /// Rebuilds ActiveDS from the current property values, so it must run again after any
        /// property change. It returns true on every path shown.
        /// </summary>
        public bool StructureChanged()
        {
            if (ActiveDS!=null)
                ActiveDS = null;

            // Uses the last day of the given month, e.g. month 2 of a non-leap year gives day 28.
            // A month outside 1–12 or an invalid year makes DateTime throw before ActiveDS is
            // rebuilt, which leaves ActiveDS null.
            AccntDate = new DateTime(NAccntDate_Yr, NAccntDate_Mo, DateTime.DaysInMonth(NAccntDate_Yr, NAccntDate_Mo));
            ActiveDS = new UDF.DataStructure(
                NDev,
                NExp,
                NLDev == 0 ? NLExp : NLDev,
                NLExp, 
                NLIntDev,
                NFExpPerMo,
                NFExpPerYr,
                NLIntCal,
                AccntDate);
            return true;
        }


        /// <summary>
        /// A null array gives 0. NaNs are skipped by default, so {1, NaN, 2} sums to 3. With the
        /// flag set, any NaN makes the whole sum NaN.
        /// </summary>
        public double Sum(double[] data,bool CalculateIncludingNaNs = false)
        {
            double d = 0;

            if(data!=null)
                for(int i=0 ; i!= data.Length ; ++i)
                    if (CalculateIncludingNaNs)
                        d += data[i];
                    else
                        if (!Double.IsNaN(data[i]))
                            d += data[i];

            return d;
        }


        public int[] DevAgeProcessor()
        {
            if (ActiveDS == null)
                return null;

            return ActiveDS.devAges;
        }

        public int[] DevAgeIncrProcessor(int NumberDevPeriods)
        {
    
            if (ActiveDS == null)
                return null;

            DevAgeIncremTable devAgeTable = new DevAgeIncremTable(ActiveDS,NumberDevPeriods);
            return devAgeTable.devAgeIncremTable;
        }

        public string[] DevAgeToAgeProcessor()
        {
            if (ActiveDS == null)
                return null;

            return ActiveDS.devAgeToAgeLabels;
        }

        /// <summary>
        /// Gives five fixed statistic headers followed by one per percentile. "P01" formats 0.95 as
        /// 95.0 with a percent sign, spaced according to the current culture.
        /// </summary>
        public string[] PercColHeaderProcessor(double[] Percentiles)
        {

            List<string> listHeadrs = new List<string>{ "Mean", "Standard Error", "Coefficient of Variation", "Minimum", "Maximum" };

            foreach (var percentile in Percentiles)
                listHeadrs.Add(percentile.ToString("P01"));

            return listHeadrs.ToArray();
        }

        public DateTime[] ExpDateProcessor()
        {
            if (ActiveDS == null)
                return null;

            return ActiveDS.expDatesDisplay;
        }

        /// <summary>
        /// The result is one longer than expDates, and its last slot is "Total". The "Total"-only
        /// list is returned only when no structure exists.
        /// </summary>
        public string[] ExpDateTotProcessor(string dateFormat)
        {
            List<string> expDateTot = new List<string> { "Total"};
            if (ActiveDS == null)
                return expDateTot.ToArray();

            string[] DateArr = new string[ActiveDS.expDates.Length + 1];
            for (int i = 0; i != ActiveDS.expDates.Length; ++i)
            {
                // Each entry goes through Convert.ToDateTime first, so it must be convertible to a
                // DateTime.
                DateTime dt = Convert.ToDateTime(ActiveDS.expDates[i]);
                DateArr[i] = dt.ToString(dateFormat);
            }

            DateArr[ActiveDS.expDates.Length] = "Total";
            return DateArr;
        }

        /// <summary>
        /// Snaps the start to the first of its month and emits month-end labels spaced
        /// ActiveDS.lendev months apart. dateFormat goes to String.Format, so it must be a
        /// composite format such as "{0:...}". With incTotal, the loop runs once more but skips
        /// index 0, so labels start one step later. For example, length 3 with lendev 12 gives the
        /// month-ends 12, 24 and 36 months after the start, then "Total". Without incTotal, it
        /// gives 3 labels starting at the start month's end.
        /// </summary>
        public string[] ExpdateExtrapWTotalProcessor(string dateFormat,DateTime date,int length, bool incTotal=true)
        {
            
            date = new DateTime(date.Year, date.Month, 1);
            List<string> expDatesArr = new List<string>();
            if (incTotal)
                length++;
            for (int i = 0; i != length; ++i)
            {
                if (!incTotal || i != 0)
                    expDatesArr.Add(String.Format(dateFormat, date.AddMonths(1).AddDays(-1)));
                date = date.AddMonths(ActiveDS.lendev);
            }
            if(incTotal)
                expDatesArr.Add("Total");

            return expDatesArr.ToArray();
        }




        /// <summary>
        /// The trend array is wrapped in a DataColumn, and its dcol is what TrendIndex receives.
        /// </summary>
        public double[] TrendIndexProcessor(double[] Trend)
        {
            if (ActiveDS == null)
                return null;

            DataColumn tc = new DataColumn(Trend);
            TrendIndex trendIndex = new TrendIndex(tc.dcol, ActiveDS);
            return trendIndex.trendIndx;
        }


        public double[,] LinkRatiosProcessor(double[,] PaidLossTri,bool IsIncremental=false)
        {
            if (ActiveDS == null)
                return null;

            LossTriangle lossTri = new LossTriangle(PaidLossTri, IsIncremental, ActiveDS);
            return lossTri.linkRatios;
        }

        public double[] AveLinkRatioProcessor(double[,] PaidLossTri, bool IsIncremental = false)
        {
            if (ActiveDS == null)
                return null;

            // For incremental input, the VWAforLRT member is returned. For cumulative input, the
            // volume-weighted average to ultimate is returned.
            AverageLinkRatios aveLinkRatio = new AverageLinkRatios(new LossTriangle(PaidLossTri, IsIncremental, ActiveDS));
            if (IsIncremental)
                return aveLinkRatio.VWAforLRT;
            return aveLinkRatio.VolumeWeightedAverageToUltimate;
        }

        /// <summary>
        /// Only CumTri is checked. The input is always read as cumulative (flag false), and the
        /// incremental triangle built from it is returned.
        /// </summary>
        public double[,] DeCum_Tri(double[,] CumTri)
        {
            if (CumTri == null)
                return null;

            LossTriangle lossTri = new LossTriangle(CumTri, false, ActiveDS);
            return lossTri.incrTArray;
        }


        /// <summary>
        /// Returns, per exposure row, the lower or upper percentile of the chosen distribution
        /// around the a priori loss ratio. The CV and a priori arrays must be equally long, because
        /// the final loop indexes both by the CV length.
        /// </summary>
        public double[] DistPercentileProcessor(PercentilType PercentileType, double[] Method_PaidBF_aPrioriLossRatios ,double[] Method_PaidBF_CV, double Method_PaidBF_EnableRadioDist_Lower, double Method_PaidBF_EnableRadioDist_Upper,string Dist)
        {

            if (Method_PaidBF_aPrioriLossRatios == null || Method_PaidBF_CV == null || string.IsNullOrEmpty(Dist))
                return null;

            
            DataColumn aprioriMeanCol;
            DataColumn CVCol;
            // Lognormal keeps the means as given and turns a zero CV into NaN. Normal replaces NaN
            // means with 0 and zero or NaN CVs with 1. Matching ignores case.
            if(string.Compare(Dist,"lognormal",true) ==0) 
            {
                aprioriMeanCol = new DataColumn(Method_PaidBF_aPrioriLossRatios); 
                CVCol = new DataColumn(Method_PaidBF_CV.Select(v => v == 0 ? Double.NaN : v));
            }
            else if(string.Compare(Dist,"normal",true) ==0)
            {
                aprioriMeanCol = new DataColumn(Method_PaidBF_aPrioriLossRatios.Select(v => Double.IsNaN(v) ? 0: v)); 
                CVCol = new DataColumn(Method_PaidBF_CV.Select(v => v == 0  || Double.IsNaN(v) ? 1 : v));
            }

            else
            {
                // For any other distribution name, no percentile is computed, and a copy of the a
                // priori ratios is returned.
                var result = new double[Method_PaidBF_aPrioriLossRatios.Length];
                Method_PaidBF_aPrioriLossRatios.CopyTo(result, 0);
                return result;
            }


            AprioriPercentile percentiles = new AprioriPercentile(aprioriMeanCol.dcol, CVCol.dcol, Method_PaidBF_EnableRadioDist_Lower, Method_PaidBF_EnableRadioDist_Upper,Dist);

            // Takes the percentile only where a real CV exists. For example, a priori {0.6, NaN,
            // 0.7} with CV {0, 0.2, 0.1} gives {0.6, NaN, data[2]}: a zero CV keeps the a priori
            // value, and a NaN a priori value always forces NaN.
            Func<double[], double[]> ExpectedLossLogic = (data) =>
            {
                var result = new double[Method_PaidBF_CV.Length];

                for (int i = 0; i != Method_PaidBF_CV.Length; ++i)
                {
                    double Coef = Method_PaidBF_CV[i];
                    double apriorValue = Method_PaidBF_aPrioriLossRatios[i];
                    if (Coef == 0 || Double.IsNaN(Coef))
                        result[i] = Method_PaidBF_aPrioriLossRatios[i];
                    else
                        result[i] = data[i];
                    if (Double.IsNaN(apriorValue))
                        result[i] = Double.NaN;
                }
                return result;
            };

            switch (PercentileType)
            {
                case PercentilType.UPPER: return ExpectedLossLogic(percentiles.Percentile_2);
                case PercentilType.LOWER: return ExpectedLossLogic(percentiles.Percentile_1);
            }
            // Reached only for an integer cast to PercentilType outside UPPER and LOWER.
            throw new ArgumentOutOfRangeException("PercentileType");
        }


        /// <summary>
        /// A NaN mean is treated as 1. No distribution, "none", or a zero or NaN standard deviation
        /// returns that mean unchanged. Otherwise LOWER takes Percentile_1 and any other type takes
        /// Percentile_2.
        /// </summary>
        public double TFDistPercentileProcessor(PercentilType PercentileType, double Paid_TFMean, double Paid_TFStDev, double Method_PaidBF_EnableRatioDist_Lower, double Method_PaidBF_EnableRatioDist_Upper, string Paid_TFDist)
        {
            
            if (Double.IsNaN(Paid_TFMean))
                Paid_TFMean = 1;
            if (String.IsNullOrEmpty(Paid_TFDist) || String.Compare(Paid_TFDist,"none",true) ==0 || Paid_TFStDev == 0 || Double.IsNaN(Paid_TFStDev))
                return Paid_TFMean;


            TFPercentile tfPercentile = new TFPercentile(Paid_TFMean, Paid_TFStDev, Method_PaidBF_EnableRatioDist_Lower, Method_PaidBF_EnableRatioDist_Upper, Paid_TFDist);
            if (PercentileType == PercentilType.LOWER)
                return tfPercentile.Percentile_1;
            else return tfPercentile.Percentile_2;
        }


        public double[,] VolWtdMatrixProcessor(double[,] Paid_CumTri, double Paid_TFMean)
        {

            if (Paid_CumTri == null || ActiveDS == null)
                return null;

            int i;
            int c = 1;
            int numExposures = ActiveDS.numexp;
            // Builds the window list {0, n-3, n-5, …, 0}, keeping only values above 2, where n is
            // numexp. n = 10 gives {0, 7, 5, 3, 0}, and n = 5 gives {0, 0}. This is the same loop
            // that VolWtdLabelsProcessor uses, so each "Latest k" label lines up with a k here.
            int[] latestDevs = { 0 };

            for (i = numExposures - 3; i > 2; i -= 2)
            {
                c++;
                Array.Resize(ref latestDevs, c);
                latestDevs[c - 1] = i;
            }
            c++;
            Array.Resize(ref latestDevs, c);
            latestDevs[c - 1] = 0;

            VolWtdAverageLinkRatioMatrix volWtdAvgMatrix = new VolWtdAverageLinkRatioMatrix(new LossTriangle(Paid_CumTri, false, ActiveDS), latestDevs, Paid_TFMean);

            return volWtdAvgMatrix.VolumeWeightedAverage;
        }

        /// <summary>
        /// Labels come from the same numexp loop as the matrix rows. n = 10 gives "All Periods",
        /// "Latest 7", "Latest 5", "Latest 3", then "Selected " and "CDF to Ult.".
        /// </summary>
        public string[] VolWtdLabelsProcessor()
        {
            if (ActiveDS == null)
                return null;

            int i;
            int c = 1;
            int numExposures = ActiveDS.numexp;
            string[] Ave_Labels = { "All Periods" };

            for (i = numExposures - 3; i > 2; i -= 2)
            {
                c++;
                Array.Resize(ref Ave_Labels, c);
                Ave_Labels[c - 1] = "Latest " + i;
            }
            // Grows the array by two at once, so the last two slots can hold the selected and
            // cumulative-to-ultimate labels.
            c += 2;
            Array.Resize(ref Ave_Labels, c);
            Ave_Labels[c - 2] = "Selected ";
            Ave_Labels[c - 1] = "CDF to Ult.";
            return Ave_Labels;
        }




    }
}
