/*
 * Backs a tail factor fit with a DataTable: one row per actual factor, then extrapolated rows up
 * to the cutoff. Each row carries age, actual, user override, exclusion flag and the fitted
 * incremental and cumulative factors. AdjustTable keeps existing rows, adds missing ones and trims
 * the rest. GetPlotPoints yields the included actual rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Solrotec.LossReserving.UI.Views.TFA
{
	public class TFADataTable : DataTable
	{
		double[] _actuals;

		public TFADataTable(double[] actuals, double initialAge, double ageIncrement, TailFactorAnalysis analysis)
		{
			_actuals = actuals;

			// AgeX and ActualY are read-only; the other four columns are written again after rows
			// exist.
			Columns.Add(CreateColumn("AgeX", typeof (double)));
			Columns.Add(CreateColumn("ActualY", typeof (double)));

			Columns.Add(CreateColumn("Modified", typeof (double), false));
			Columns.Add(CreateColumn("Exclude", typeof (bool), false));
			Columns.Add(CreateColumn("IncFitFactors", typeof (double), false));
			Columns.Add(CreateColumn("CumFitFactors", typeof (double), false));

			AdjustTable(initialAge, ageIncrement, analysis.Cutoff);
		}

		public void AdjustTable(double initialAge, double ageIncrement, double cutoff)
		{
			int acount = _actuals.Length;

			// Example: five actuals with age 1, increment 1 and cutoff 8 give actual rows aged 1–5
			// and extrapolated rows aged 6, 7 and 8. Lowering the cutoff to 6 then removes the
			// last two rows.
			int i = 0;
			double age = initialAge;

			for (; i < acount; i++)
			{
				// Rows already present are left untouched, so earlier edits to Modified or Exclude
				// survive a re-adjust.
				if (i + 1 > Rows.Count)
					Rows.Add(PopulateRow(NewRow(), _actuals[i], age));

				age += ageIncrement;
			}

			// show extrapolated rows up to new cutoff
			while (age <= cutoff)
			{
				if (i >= Rows.Count)
					Rows.Add(PopulateExtrapolatedRow(NewRow(), age));

				age += ageIncrement;
				i++;
			}

			while (Rows.Count > i)
				Rows.RemoveAt(i);
		}

		DataRow PopulateRow(DataRow row, double val, double age)
		{
			row["AgeX"] = age;

			bool spaceholder = double.IsNaN(val);
			row["ActualY"] = spaceholder ? (object) DBNull.Value : val;

			// A missing actual or a factor of exactly 1.0 starts out excluded.
			row["Exclude"] = spaceholder || val == 1.0;

			return row;
		}

		DataRow PopulateExtrapolatedRow(DataRow row, double age)
		{
			row["AgeX"] = age;
			row["ActualY"] = DBNull.Value;
			row["Exclude"] = DBNull.Value;

			return row;
		}

		DataColumn CreateColumn(string columnName, Type type, bool readOnly=true)
		{
			return new DataColumn(columnName, type) {AllowDBNull = true, ReadOnly = readOnly};
		}

		public IEnumerable<DataPointTag> GetPlotPoints()
		{
			// Take limits plotting to the actual rows, so extrapolated rows never plot.
			return Rows.Cast<DataRow>()
				.Take(_actuals.Length)
				.Select(r => new DataPointTag(r))
				.Where(p => !p.Exclude);
		}
	}
}
