/*
 * Fits a curve to a column of development factors and extends it past the data to estimate a tail
 * factor. Initialize builds the backing table and fits once. Afterwards, a row edit or a new
 * Cutoff or Constant reruns Calc, which fits the usable factors by least squares in the subclass's
 * transformed coordinates. UpdateData then writes fitted incremental and cumulative factors back
 * to the table. Subclasses supply the transforms and the factor formula.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.Views.TFA
{
	public abstract class TailFactorAnalysis : LeastSqr
	{
		public abstract TFACurveType CurveType { get; }
		protected abstract double GetIncFactor(double age);
		protected abstract double TransformX(double x);
		protected abstract double TransformY(double y);
		public EventHandler DataChanged;
		protected double _c;
		protected int _aCount;
		protected bool _selfUpdating;
		protected double _maxAge;
		protected double _tailFactor;
		readonly string _displayName;
		double _initialAge;

		protected TailFactorAnalysis(string displayName)
		{
			_displayName = displayName;
			FitNegative = false;
			AgeIncrement = 1;
			_initialAge = 1.0;
			Name = GetType().Name;
		}

		public void Initialize(double[] actuals, double initialAge, double ageIncrement)
		{
			_initialAge = initialAge;
			AgeIncrement = ageIncrement;
			_aCount = actuals.Length;
			// Example: 10 actuals, initial age 1 and increment 1 give a default cutoff of 10 + 10
			// = 20.
			_maxAge = _aCount * AgeIncrement + InitialAge * AgeIncrement * 10;

			if (Data != null)
				throw new InvalidOperationException();

			Data = new TFADataTable(actuals, initialAge, ageIncrement, this);
			Calc();

			// Subscribed after the first fit, so the row writes made by that fit do not reach the
			// handler.
			Data.RowChanged += Data_RowChanged;
		}

		void Data_RowChanged(object sender, DataRowChangeEventArgs e)
		{
			// The row writes made by UpdateData raise RowChanged again; the flag makes those
			// nested calls return at once and is cleared even if the fit throws.
			if (_selfUpdating)
				return;

			_selfUpdating = true;
			try
			{
				Calc();
				UpdateData();
			}
			catch
			{
				throw;
			}
			finally
			{
				_selfUpdating = false;
			}
		}

		protected void RaiseDataChanged()
		{
			if (DataChanged != null)
				DataChanged(this, EventArgs.Empty);
		}

		public virtual bool SupportsConstant { get { return true; } }

		public bool Enabled { get; set; }

		public double InitialAge { get { return _initialAge; } }

		public double AgeIncrement { get; set; }

		public TFADataTable Data { get; private set; }

		public bool FitNegative { get; set; }

		public string Name { get; set; }

		public string DisplayName { get { return _displayName; } }

		public double Cutoff
		{
			get { return _maxAge; }
			set
			{
				_maxAge = value;

				// Data is dereferenced here, so Initialize must have run first.
				Data.AdjustTable(InitialAge, AgeIncrement, Cutoff);

				Calc();
				UpdateData();
			}
		}

		public double Constant
		{
			get { return _c; }
			set
			{
				_c = value;

				Calc();
				UpdateData();
			}
		}

		public double TailFactor
		{
			get { return _tailFactor; }
			private set
			{
				_tailFactor = value;

				NotifyPropertyChanged("TailFactor");
			}
		}

		public bool GetExclude(int index)
		{
			return (bool)Data.Rows[index]["Exclude"];
		}

		public void SetExclude(int index, bool value)
		{
			// A row whose current value is invalid is stored as excluded, whatever is passed.
			Data.Rows[index]["Exclude"] = value || !IsValueValid(GetValue(false, index));
		}

		/// <summary>
		/// NaN, 0 and 1 are rejected; otherwise 1.05 passes only when FitNegative is false, and
		/// 0.95 only when it is true.
		/// </summary>
		public bool IsValueValid(double value)
		{
			if (double.IsNaN(value))
				return false;

			if (value == 1.0 || value == 0.0)
				return false;

			if (FitNegative)
				return value < 1;

			return value > 1;
		}

		double GetValue(bool bActual, int index)
		{
			DataRow row = Data.Rows[index];
			if (row["Modified"] != DBNull.Value)
				return (double)row["Modified"];
			
			return GetActualValue(index);
		}

		public double GetActualValue(int index)
		{
			// A DBNull cell casts to a null double? and is reported as NaN.
			var value = Data.Rows[index]["ActualY"] as double?;
			if (!value.HasValue)
				return double.NaN;

			return value.GetValueOrDefault();
		}

		public double GetModifiedValue(int index)
		{
			var value = Data.Rows[index]["Modified"] as double?;
			if (!value.HasValue)
				return double.NaN;

			return value.GetValueOrDefault();
		}

		public void SetModifiedValue(int index, double value)
		{
			Data.Rows[index]["Modified"] = value;
		}

		protected double GetX(int index)
		{
			return TransformX(InitialAge + AgeIncrement * index);
		}

		protected double GetY(int index)
		{
			double value;

			if ((value = GetValue(false, index)) == 0)
				value = GetValue(true, index);

			return TransformY(value);
		}

		public double GetInterpolatedValue(double x)
		{
			return GetIncFactor(x);
		}

		protected void Calc()
		{
			List<double> data = new List<double>();
			List<double> dyarray = new List<double>();

			bool all_same = true;
			double temp = 0;
			double firstY = 0;
			int firstIndex = -1;
			for (int i = 0; i < _aCount; i++)
			{
				if (GetExclude(i))
					continue;

				if (!IsValueValid(GetValue(false, i)) && !IsValueValid(GetValue(true, i)))
					continue;

				double y = GetY(i);
				if (firstIndex < 0)
				{
					firstIndex = i;
					firstY = y;
				}
				else if (firstY != y)
					all_same = false;

				data.Add(GetX(i));
				dyarray.Add(y);
			}

			if (data.Count > 0)
				temp = GetValue(false, firstIndex);

			// Equal y values, which include the case of zero or one kept point, skip the
			// regression: _a is the log of the first kept value's distance from 1, with slope 0
			// and r² 1. Example: one value 1.2 gives _a = ln 0.2; no kept points give _a = 0.
			if (all_same)
			{
				if (FitNegative)
				{
					if (temp <= 1)
					{
						_a = Math.Log(1 - temp);
					}
					else
					{
						_a = 0;
					}
				}
				else
				{
					if (temp > 1)
					{
						_a = Math.Log(temp - 1);
					}
					else
					{
						_a = 0;
					}					
				}

				_b = 0;
				_r2 = 1;
			}
			else
			{
				Calc(data.Select((x, i) => new Point(x, dyarray[i])));
			}

			UpdateData();
		}

		public void Fit(IList<Point> data)
		{
			Calc(data.Select(p => new Point(TransformX(p.X), TransformY(p.Y))));
		}

		void UpdateData()
		{
			double cum = 1.0;

			// Before Initialize there is no table, so nothing is written and DataChanged is not
			// raised.
			if (Data == null)
				return;

			// Walking backwards makes each row's cumulative factor the product of the incremental
			// factors from its age to the last row. The value at row _aCount, the first row past
			// the data, is the tail; e.g. 1.02 × 1.01 = 1.0302 when only two rows lie past the
			// data.
			for (int i = Data.Rows.Count - 1; i >= 0; i--)
			{
				DataRow row = Data.Rows[i];

				double inc = GetIncFactor((double) row["AgeX"]);
				cum *= inc;

				row["IncFitFactors"] = inc;
				row["CumFitFactors"] = cum;	
				
				if (i == _aCount)
					TailFactor = cum;
			}

			RaiseDataChanged();
		}

		public List<double> GetData()
		{
			List<double> points = new List<double>();

			// because of the cumulative approach we populate fits for maxage+1 entries
			for (int i = 0; i <= _aCount && i < Data.Rows.Count; i++)
			{
				DataRow row = Data.Rows[i];
				if (i == _aCount)
					points.Add((double)row["CumFitFactors"]);
				else
					points.Add((double)row["IncFitFactors"]);
			}

			return points;
		}

		public IEnumerable<Point> GetCurvePoints(double step)
		{
			// Being an iterator, this check runs only when the result is first enumerated.
			if (step <= 0)
				throw new ArgumentException();

			for (double X = Cutoff; X > 0; X -= step)
			{
				var f = GetIncFactor(X);

				// Curve generation from Cutoff downward stops at the first factor above 10.
				if (f > 10)
					yield break;

				yield return new Point(X, f);
			}
		}
	}
}
