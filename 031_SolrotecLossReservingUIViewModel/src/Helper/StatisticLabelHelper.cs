/*
 * Builds text labels for statistics and interpolation curves from their settings. The period-based
 * overload assembles a phrase from a period count, the weighting, the statistic type and the
 * include or exclude options. It picks short or long words according to the abbreviated flag. The
 * row-based overload names the sub-rows of a fitted trend, and the interpolated label joins a
 * curve name with an input type.
 */
using System;
using System.Text;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.ViewModel.Helper
{
    public static class StatisticLabelHelper
    {
        public enum Period
        {
            Year, HalfYear, Quarter, Month, Interval
        }

        public static string GetStatisticLabel(Period period, StatItem stat, bool abbreviated)
        {
            string singular;
            string plural;
            // The period sets the singular and plural unit words used with the use-last and
            // exclude-last counts. Month uses the same text for both and ignores abbreviation, and
            // any unlisted value falls back to Interval.
            switch (period)
            {
                case Period.Year:
                    singular = abbreviated ? " Yr " : " Year ";
                    plural = abbreviated ? " Yrs " : " Years ";
                    break;
                case Period.HalfYear:
                    singular = abbreviated ? " Half Yr " : " Half Year";
                    plural = abbreviated ? " Half Yrs " : " Half Years";
                    break;
                case Period.Quarter:
                    singular = abbreviated ? " Qrtr " : " Quarter ";
                    plural = abbreviated ? " Qrtrs " : " Quarters ";
                    break;
                case Period.Month:
                    singular = " Mo ";
                    plural = " Mo ";
                    break;
                case Period.Interval:
                default:
                    singular = " Interval ";
                    plural = " Intervals ";
                    break;
            }

            var cbBuilder = new StringBuilder(50);

            // Example: UseLast 3, volume weighting, Average type, Period.Year and abbreviated true
            // give "3    Yr Vol Wtd Avg ". The four spaces after the 3 come from this three-space
            // delimiter plus the leading space of the unit word.
            string delimiter = "   ";

            if (stat.UseLast > 0)
            {
                cbBuilder.Append(stat.UseLast + delimiter + singular);
            }

            // Weight and type are each tested with separate equality checks on single enum values,
            // so at most one weight phrase and one type phrase are appended. Any other value adds
            // nothing.
            if (stat.Weight == StatWeightEnum.VolumeWeighted)
            {
                cbBuilder.Append(abbreviated ? "Vol Wtd " : "Volume Weighted ");
            }

            if (stat.Weight == StatWeightEnum.TimeWeighted)
            {
                cbBuilder.Append(abbreviated ? "Time Wtd " : "Time Weighted ");
            }

            if (stat.Weight == StatWeightEnum.UserWeighted)
            {
                cbBuilder.Append(abbreviated ? "User Wtd " : "User Weighted ");
            }

            if (stat.StatType == StatTypeEnum.Average)
            {
                cbBuilder.Append(abbreviated ? "Avg " : "Average ");
            }

            if (stat.StatType == StatTypeEnum.Linear)
            {
                cbBuilder.Append("Linear Trend: ");
            }

            if (stat.StatType == StatTypeEnum.Exponential)
            {
                cbBuilder.Append("Exponential Curve: ");
            }

            if (stat.InclZeros)
            {
                cbBuilder.Append(abbreviated ? "Inc Zeros " : "Including Zeros ");
            }

            if (stat.ExclHiLow)
            {
                cbBuilder.Append(abbreviated ? "Exc Hi/Lo " : "Excluding High/Low ");
            }
            if (stat.ExclLast > 0)
            {
                // The count goes directly before the words with no space. For example, ExclLast 2
                // with abbreviated true gives "2Exc Last ", followed by the delimiter and the
                // plural unit.
                cbBuilder.Append(stat.ExclLast);
                cbBuilder.Append(abbreviated ? "Exc Last " : "Excluding Last ");
                cbBuilder.Append(delimiter);
                cbBuilder.Append(plural);
            }
            return cbBuilder.ToString();
        }

        public static string GetStatisticLabel(StatItem stat, int row)
        {
            // Linear and exponential statistics span four rows: slope, intercept, R squared and
            // projected value. Every other type is one row and gets an empty label.
            int rowCount = 1;
            if (stat.StatType == StatTypeEnum.Linear || stat.StatType == StatTypeEnum.Exponential)
            {
                rowCount = 4;
            }

            var cbBuilder = new StringBuilder(50);

            if (rowCount > 1)
            {
                // Row 3 and any higher row are labelled as the projected value. Exponential slopes
                // also get a percent sign.
                switch (row)
                {
                    case 0:
                        cbBuilder.Append("Slope ");
                        if (stat.StatType == StatTypeEnum.Exponential) cbBuilder.Append("% ");
                        break;
                    case 1:
                        cbBuilder.Append("Y Intercept ");
                        break;
                    case 2:
                        cbBuilder.Append("R squared ");
                        break;
                    case 3:
                    default:
                        cbBuilder.Append("Y Projected ");
                        break;
                }
            }
            return cbBuilder.ToString();
        }

        public enum InputType
        {
            RatiotoUltimate, Cumulative
        }
        public enum CurveType
        {
            Exponential, InversePower, Linear, Weibull
        }
        /// <summary>
        /// Joins the curve name and the input kind as "curve - input". For example, InversePower
        /// with Cumulative and abbreviated true gives "Inv Power - CDF". Unlisted values fall back
        /// to Weibull and Ratio to Ultimate.
        /// </summary>
        public static string GetInterpolatedStatisticLabel(CurveType curve, InputType input, bool abbreviated)
        {
            var strBuilder = new StringBuilder(50);
            switch (curve)
            {
                case CurveType.Exponential:
                    strBuilder.Append(abbreviated ? "Expntial" : "Exponential");
                    break;
                case CurveType.InversePower:
                    strBuilder.Append(abbreviated ? "Inv Power" : "Inverse Power");
                    break;
                case CurveType.Linear:
                    strBuilder.Append("Linear");
                    break;
                case CurveType.Weibull:
                default:
                    strBuilder.Append("Weibull");
                    break;
            }

            strBuilder.Append(" - ");

            switch (input)
            {
                case InputType.Cumulative:
                    strBuilder.Append(abbreviated ? "CDF" : "Cumulative");
                    break;
                case InputType.RatiotoUltimate:
                default:
                    strBuilder.Append(abbreviated ? "RTU" : "Ratio to Ultimate");
                    break;
            }
            return strBuilder.ToString();
        }
    }
}
