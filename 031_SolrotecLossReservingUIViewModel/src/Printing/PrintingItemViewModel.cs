/*
 * Generic base view model for one row of a print list, wrapping a typed PrintingItem. Its virtual
 * members return neutral defaults such as an int.MinValue id, empty strings and null types, for
 * derived row types to override. It keeps selection state and five print-level strings in a fixed
 * array. The levels can be set through named properties or by index, and GetPrintLevel joins the
 * leading non-blank levels.
 */
using System.Linq;

using Prirebex.Model;
using Prirebex.Model.ReservePro;

using Solrotec.LossReserving.UI.ViewModel.Model.Printing;

using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
	public abstract class PrintingItemViewModel<T> : BindableBase, IPrintingItemViewModel
    where T : PrintingItem
	{
		/// <summary>
		/// Maps an index 0–4 to the property name that SetPrintLevel must notify, so this array
		/// must stay in step with the PrintLevelN properties.
		/// </summary>
		private static string[] _printLevelProperties = new string[] { "PrintLevel1", "PrintLevel2", "PrintLevel3", "PrintLevel4", "PrintLevel5" };
		private bool _isSelected;
		private string[] _printLevels;

		protected PrintingItemViewModel(T printingItem)
		{
			PrintingItem = printingItem;
			_isSelected = false;
			// Exactly five slots, and they start empty rather than null. Indexes outside 0–4 throw
			// IndexOutOfRangeException in SetPrintLevel.
			_printLevels = new string[5] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
		}

		public T PrintingItem { get; }

		/// <summary>
		/// Explicit implementation exposes the typed item to interface callers as the base
		/// PrintingItem type.
		/// </summary>
		PrintingItem IPrintingItemViewModel.PrintingItem => PrintingItem;

		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				if (_isSelected == value)
				{
					return;
				}

				_isSelected = value; OnPropertyChanged(() => IsSelected);
			}
		}

		public virtual string Display => PrintingItem.Display;

		public virtual int RPID => int.MinValue;

		public virtual string ShortId => string.Empty;

		public virtual DataObjectType? ItemDataObjectType => null;

		public virtual DataObjectStatus? ItemDataObjectStatus => null;

		public virtual string ItemDataType1 => string.Empty;

		public virtual string ItemDataType2 => string.Empty;

		public virtual string IconPath => string.Empty;

		public virtual string StatusIconPath => string.Empty;

		public void SetPrintLevel(int level, string value)
		{
			// Unlike the PrintLevelN setters, this always raises the notification, even when the
			// value is unchanged.
			_printLevels[level] = value;
			OnPropertyChanged(_printLevelProperties[level]);
		}

		public virtual string PrintLevel1
		{
			get => _printLevels[0];
			// SetProperty writes through a ref to the array slot and notifies only when the value
			// actually changes.
			set => SetProperty(ref _printLevels[0], value, nameof(PrintLevel1));
		}

		public virtual string PrintLevel2
		{
			get => _printLevels[1];
			set => SetProperty(ref _printLevels[1], value, nameof(PrintLevel2));
		}

		public virtual string PrintLevel3
		{
			get => _printLevels[2];
			set => SetProperty(ref _printLevels[2], value, nameof(PrintLevel3));
		}

		public virtual string PrintLevel4
		{
			get => _printLevels[3];
			set => SetProperty(ref _printLevels[3], value, nameof(PrintLevel4));
		}

		public virtual string PrintLevel5
		{
			get => _printLevels[4];
			set => SetProperty(ref _printLevels[4], value, nameof(PrintLevel5));
		}

		public virtual bool IsPrintable()
		{
			return false;
		}

		public virtual bool IsDeterministic()
		{
			return false;
		}

		public virtual bool IsStochastic()
		{
			return false;
		}

		public virtual bool IsPrintingDirective => false;

		public virtual void RaiseUpdate()
		{
			// Refreshes display, id, type and icon bindings. ShortId, ItemDataObjectType,
			// ItemDataObjectStatus and the print levels are not re-notified here.
			OnPropertyChanged(() => Display);
			OnPropertyChanged(() => RPID);
			OnPropertyChanged(() => ItemDataType1);
			OnPropertyChanged(() => ItemDataType2);
			OnPropertyChanged(() => IconPath);
			OnPropertyChanged(() => StatusIconPath);
		}

		private bool NotEmpty(string level)
		{
			return !string.IsNullOrWhiteSpace(level);
		}

		public virtual string GetPrintLevel()
		{
			// Stops at the first blank level. For example, {"A","B","","D",""} gives "A, B", and a
			// blank first level gives an empty string.
			return string.Join(", ", _printLevels.TakeWhile(NotEmpty));
		}

		public virtual void UpdateDisplay()
		{
			OnPropertyChanged(() => Display);
		}
	}
}
