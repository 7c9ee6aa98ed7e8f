/*
 * Base for adapters that present a Table under an optional fixed title. The table's segment,
 * dates, development periods and format string pass straight through. Property change events from
 * the wrapped table are re-raised with the wrapper as sender, so listeners need to subscribe only
 * to the wrapper.
 */
using System;
using System.ComponentModel;

using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel;

using Prirebex.Model;
using Prirebex.Model.Interface;

using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
	public abstract class TableWrapper<T> : ITableMetadata, INotifyPropertyChanged, ISupportTitle where T : Table
	{
		protected readonly T _owner;
		private TableHeaderObject _header;

		private readonly String _title;

		/// <summary>
		/// A null owner throws. A null titleOverride means every title comes from the owner.
		/// </summary>
		protected TableWrapper(T owner, string titleOverride)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			_owner = owner;
			_title = titleOverride;

			_owner.PropertyChanged += OwnerPropertyChanged;
		}

		private void OwnerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(e.PropertyName));
			}
		}

		public virtual String Title
		{
			get
			{
				return _title ?? _owner.Title;
			}
		}

		public virtual String CompositeTitle
		{
			get
			{
				return Title;
			}
		}

		public String SegmentName
		{
			get
			{
				return _owner.SegmentName;
			}
		}

		/// <summary>
		/// With an override, the title acts as a format string whose {0} receives the state name,
		/// and "Before" is shown as "Prior to". For example, a title of "{0} Paid" with state
		/// "Before" gives "Prior to Paid".
		/// </summary>
		public String GetStateTitle(String stateName)
		{
			if (_title != null)
			{
				if ("Before".Equals(stateName))
				{
					stateName = "Prior to";
				}
				return string.Format(_title, stateName);
			}

			return _owner.GetStateTitle(stateName);
		}

		public string ObjectType
		{
			get
			{
				return string.Empty;
			}
		}

		public virtual TableHeaderObject TableHeader
		{
			get
			{
				// Built once on first read and then cached. The owner's title is read through a
				// delegate, so later changes to it still reach the header.
				return _header ?? (_header = new TableHeaderObject(new TableHeaderObjectParent(() => _owner.Title) { Segment = _owner.SegmentOwner } , () => _title));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

#region Expose the underlying Table metadata to give access to this info in a Table UIModel wrapper

		public double[] AccSerialDates
		{
			get { return _owner.AccSerialDates; }
		}
		public double[] CalSerialDates
		{
			get { return _owner.CalSerialDates; }
		}
		public double[] DevPeriods
		{
			get { return _owner.DevPeriods; }
		}

		public string ExpFormatString
		{
			get { return _owner.ExpFormatString; }
		}

#endregion
	}
}
