using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using System.Collections;
using System.Collections.Generic;
using System.Data;   // for DataRow



namespace Solrotec.LossReserving.UI.Views.TFA
{
   /// <summary>
   /// Least-squares straight line fit of a series of points,
   ///    exposing slope, y-intercept and r-squared of the fit.
   /// </summary>
   public class LeastSqr : INotifyPropertyChanged
   {

      /// <summary>
      /// IMPORTANT: Must update these values when a calculation is performed!
      /// Set in Calc()
      /// </summary>
      protected double _a, _b, _r2;
      public double Slope { get { return _b; } }
      public double YIntercept { get { return _a; } }
      public double RSquared { get { return _r2; } }

      public void Calc(IEnumerable<Point> data)
      {
         double x, y;
         double sumX = 0, sumY = 0, sumX2 = 0, sumY2 = 0, sumXY = 0;
         int n = 0;
         foreach (var pt in data)
         {
            x = pt.X; y = pt.Y;
            sumX += x; sumY += y; sumX2 += x * x; sumY2 += y * y; sumXY += y * x;
            ++n;
         }

         var xs = sumX * sumX;
         var ys = sumY * sumY;
         // With no points, or all X equal, the denominator is zero and the result is NaN or
         // infinity rather than an exception. Example: (1,2),(2,4),(3,6) gives (3*28 - 6*12)/(3*14
         // - 36) = 12/6 = 2, so intercept (12 - 2*6)/3 = 0.
         _b = ((n * sumXY - sumX * sumY) / (n * sumX2 - xs));
         _a = ((sumY - _b * sumX) / n);
         // Pearson correlation; squaring it drops the sign, so R-squared does not show whether the
         // slope is rising or falling.
         var r2 = (n * sumXY - sumX * sumY) / (Math.Sqrt(n * sumX2 - xs) * Math.Sqrt(n * sumY2 - ys));
         _r2 = r2 * r2;
         // An empty name tells WPF bindings that every property changed.
         NotifyPropertyChanged(string.Empty);
      }



      public event PropertyChangedEventHandler PropertyChanged;

      protected void NotifyPropertyChanged(String info)
      {
         if (PropertyChanged != null)
         {
            PropertyChanged(this, new PropertyChangedEventArgs(info));
         }
      }
   }


   /// <summary>
   /// The Tag object is shared by the data series.
   /// This is used for the most part as a wrapper around the supporting __row__ __in__ the data table.
   /// This allows the data to be managed from the viewing (pivot table) side rather than from the actual data source.
   /// View-only, but editable __values__ are supported, but the data structure - row/range - can not be edited.
   /// </summary>
   public class DataPointTag
   {
      private readonly DataRow _row;

      public void UpdateYValue(double val)
      {
         // Only the Modified column is written; ActualY keeps the original value.
         UpdateModifiedValue(_row, val);
      }

      #region Properties

      /// <summary>
      /// Retrieves column value from the data table row.
      /// </summary>
      public double X { get { return (double)_row["AgeX"]; } }

      /// <summary>
      /// Retrieves column value(s) from the data table row.
      /// </summary>
      public double Y
      {
         get
         {
            // The "as" cast turns DBNull into null, so a user-modified value takes precedence over
            // the actual one.
            double? modifiedValue = _row["Modified"] as double?;
            if (modifiedValue != null)
               return (double)modifiedValue;
            double? actualValue = _row["ActualY"] as double?;
            return actualValue.HasValue ? actualValue.GetValueOrDefault() : double.NaN;
         }
      }

      /// <summary>
      /// Returns true if the there is no data for this point.
      /// Returns true if the "exclude" flag is true.
      /// Returns false if the exclude flag is false or unset.
      /// </summary>
      public bool Exclude
      {
         get
         {

            // A point with neither value is always excluded, whatever the stored flag says.
            if (!(_row["Modified"] is double) && !(_row["ActualY"] is double))
               return true;
            return _row["Exclude"] != DBNull.Value && (bool)_row["Exclude"];
         }
         set
         {
            if (Exclude == value)
               return;
            _row["Exclude"] = value;
         }
      }


      #endregion

      #region Constructor
      public DataPointTag(DataRow row)
      {
         _row = row;
      }
      #endregion

      #region helper-functions
      // Stores the value in the 'Modified' column of the row
      private static void UpdateModifiedValue(DataRow row, double value)
      {
         row["Modified"] = value;
      }
      #endregion

   }
}
