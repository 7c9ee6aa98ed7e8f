using Prirebex.Model.Interface;
using System.Collections.Generic;

namespace Prirebex.Model.ReservePro
{
  public static class AggregateCalculator
  {
    /// <summary>
    /// Sums a series of double numbers.
    /// If all numbers are NaN, the result is NaN.  If a number is NaN, it is skipped, otherwise partial results may be NaN.
    /// </summary>
    /// <param name="values">Values to sum</param>
    /// <returns>Sum of the values</returns>
    public static double Sum(IEnumerable<double> values)
    {
      var retVal = 0.0;
      var resNan = true;
      foreach (var d in values)
      {
        if (!double.IsNaN(d))
        {
          retVal += d;
          resNan = false;
        }
      }
      if(!resNan)
      {
        return retVal;
      }
      return double.NaN;
    }

    public static double Sum(this ISeriesModel series)
    {
      return Sum(GetValues(series));
    }

    public static IEnumerable<double> GetValues(ISeriesModel series)
    {
      for (var i = 0; i < series.GetCount(); i++)
      {
        // Lazy: values are read from the series while the caller enumerates them.
        yield return (double)series.GetValue(i);
      }
    }
  }
}
