/*
 * Wraps an item with an IsSelected flag and display text for binding. Each setter raises
 * PropertyChanged only when the value actually changes.
 */
using Prism.Mvvm;

namespace Prirebex.ViewModel
{
	public class SelectableItem<T> : BindableBase, ISelectable where T : class
	{
		private bool _isSelected;
		private string _text;

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				if (value.Equals(_isSelected))
				{
					return;
				}
				_isSelected = value;
				OnPropertyChanged("IsSelected");
			}
		}

		/// <summary>
		/// Item is assigned once in the constructor and cannot be replaced from outside.
		/// </summary>
		public T Item { get; private set; }

		public string Text
		{
			get { return _text; }
			set
			{
				if (value == _text)
				{
					return;
				}
				_text = value;
				OnPropertyChanged("Text");
			}
		}

		public SelectableItem(T item)
		{
			Item = item;
		}
	}
}
