/*
 * Holds one valuation-date row for binding, with an Import flag. Month and year are edited as text
 * and parsed to nullable numbers: Year is re-parsed and stored each time YearAsString is set,
 * while Month is parsed on every read. ValuationDate combines the two into the last day of that
 * month, and Day and ValuationDateAsString are derived from it.
 */
using CommonServiceLocator;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    public class HistoricalFactorsLibraryValuationDate : BindableBase
    {
        private bool _import;
		private int? _month;
		private int? _year;
		private string _monthAsString = string.Empty;
		private string _yearAsString = string.Empty;

		public static string MonthPropertyName = "Month";
		public static string YearPropertyName = "Year";
		public static string ValuationDatePropertyName = "ValuationDate";

		public HistoricalFactorsLibraryValuationDate(int index, string label, string month, string year)
        {
            Index = index;
            Label = label;
			MonthAsString = month;
			YearAsString = year;

			SetYear();
		}

		public bool Import
		{
			get { return _import; }
			set
			{
				if (_import == value)
					return;
				_import = value;
				OnPropertyChanged(() => Import);
			}
		}

        public int Index { get; private set; }
        public string Label { get; private set; }

		public string MonthAsString
		{
			get { return _monthAsString; }
			set
			{
				_monthAsString = value;
				// Month is computed from this text, so both properties are announced.
				OnPropertyChanged(() => MonthAsString);
				OnPropertyChanged(() => Month);
			}
		}

		public string YearAsString
		{
			get { return _yearAsString; }
			set
			{
				_yearAsString = value;
				SetYear();
				OnPropertyChanged(() => YearAsString);
			}
		}

		public int? Day
		{
			// Last day of the month, e.g. 29 for month 2 of 2024; null like ValuationDate for a month
			// outside 1 to 12.
			get { return ValuationDate?.Day; }
		}

		public int? Month
		{
			get
			{
				// Blank or non-numeric text gives null. "13" parses to 13, but ValuationDate then
				// returns null.
				_month = null;
				int val;
				if (!string.IsNullOrWhiteSpace(_monthAsString) && int.TryParse(_monthAsString, out val))
				{
					_month = val;
				}
				return _month;
			}
		}

		public int? Year
		{
			get { return _year; }
			set
			{
				if (_year == value)
					return;
				_year = value;
				OnPropertyChanged(() => Year);
			}
		}

		public DateTime? ValuationDate
		{
			get
			{
				// The range is checked first because DaysInMonth and the DateTime constructor
				// throw for a month outside 1 to 12 or a year outside 1 to 9999.
				if (!Year.HasValue || !Month.HasValue || Month.Value < 1 || Month.Value > 12 || Year.Value < 1 || Year.Value > 9999)
					return null;
				var day = DateTime.DaysInMonth(Year.Value, Month.Value);
				return new DateTime(Year.Value, Month.Value, day);
			}
		}
		/// <summary>
		/// "/" in a custom format is the current culture's date separator. The day is always two
		/// digits and the month is not padded.
		/// </summary>
		public string ValuationDateAsString => ValuationDate?.ToString("M/dd/yyyy") ?? string.Empty;

		private void SetYear()
		{
			if (string.IsNullOrWhiteSpace(YearAsString))
			{
				Year = null;
			}
			int val;
			// Any text that does not parse as an integer leaves Year null, so whitespace and
			// numbers like "20x4" both give no date.
			if (int.TryParse(YearAsString, out val))
			{
				Year = val;
			}
			else
			{
				Year = null;
			}
		}
	}
}
