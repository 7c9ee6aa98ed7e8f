/*
 * A bindable row of a term discount table holding period, month, rate, and simulated month, rate
 * and factor, with each setter raising change notifications. Month has a text twin, sMonth, where
 * -1 means no month and shows as empty. IDataErrorInfo reports MonthError only for the sMonth
 * column. Equals compares Period, Month and Rate only, and GetClone copies all six fields without
 * raising notifications.
 */
using System;
using Prism.Mvvm;
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
	public class TermDiscount : BindableBase, IDataErrorInfo
	{
		private int _Period;
		/// <summary>
		/// -1 and NaN mark unset values, which sMonth and sMonthSimulation show as empty text.
		/// </summary>
		private int _Month = -1;
		private double _Rate = double.NaN;
		private double _MonthSimulation = double.NaN;
		private double _RateSimulation = double.NaN;
        private double _FactorSimulation = double.NaN;


        public override bool Equals(object obj)
		{
			TermDiscount item = obj as TermDiscount;
			if (item != null)
			{
				if ((this.Period == item.Period) && (this.Month == item.Month))
				{
					// double.Equals treats NaN as equal to NaN, so two rows with unset rates
					// compare equal.
					if (this.Rate.Equals(item.Rate))
					{
						return true;
					}
				}
			}

			return false;
		}

		public TermDiscount GetClone()
		{
			return new TermDiscount()
			{
				_Period = this._Period,
				_Month = this._Month,
				_Rate = this._Rate,
				_MonthSimulation = this._MonthSimulation,
				_RateSimulation = this._RateSimulation,
				_FactorSimulation = this._FactorSimulation
			};
		}

		#region Public accessors
		public int Period
		{
			get { return _Period; }
			set
			{
				_Period = value;
				OnPropertyChanged(() => Period);
			}
		}

		public int Month
		{
			get { return _Month; }
			set
			{
				_Month = value;
				OnPropertyChanged(() => Month);
                OnPropertyChanged(() => sMonth);
            }
		}

		public string sMonth
		{
			get { return (this.Month < 0) ? "" : this.Month.ToString(); }
			set
			{
				// TryParse writes straight into the field. "12" sets 12, while "abc" or an empty
				// string sets -1, and a parsed negative such as "-5" is kept but displays as
				// empty.
				if (!int.TryParse(value, out _Month))
				{
					_Month = -1;
				}
				this.OnPropertyChanged(() => this.Month);
                this.OnPropertyChanged(() => this.sMonth);
            }
		}

		public double Rate
		{
			get { return _Rate; }
			set
			{
				_Rate = value;
                OnPropertyChanged(() => Rate);
            }
		}

		public double MonthSimulation
		{
			get { return _MonthSimulation; }
			set
			{
				_MonthSimulation = value;
				OnPropertyChanged(() => MonthSimulation);
                OnPropertyChanged(() => sMonthSimulation);
            }
		}

		public double RateSimulation
		{
			get { return _RateSimulation; }
			set
			{
				_RateSimulation = value;
                OnPropertyChanged(() => RateSimulation);
            }
		}

		public double FactorSimulation
		{
			get { return _FactorSimulation; }
			set
			{
				_FactorSimulation = value;
                OnPropertyChanged(() => FactorSimulation);
            }
		}

		public string sMonthSimulation
		{
			get { return (double.IsNaN(this.MonthSimulation)) ? "" : this.MonthSimulation.ToString(); }
		}
		#endregion


		#region DataErrorInfo members
		public string Error
		{
			get { return null; }
		}

		// Month validation
		public string MonthError
		{ get; set; }

		/// <summary>
		/// Only the sMonth column can report an error, and its text is whatever MonthError holds;
		/// every other column gets null.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				string result = null;
				if (columnName == "sMonth")
				{
					result = this.MonthError;
				}
				return result;
			}
		}
        #endregion
    }
}
