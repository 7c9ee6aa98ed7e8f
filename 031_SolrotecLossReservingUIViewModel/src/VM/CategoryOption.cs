/*
 * A selectable export option whose selection state notifies bound views and which sorts by its
 * display text.
 */
using Belnevan.Client.Common.Interaction;
using Prism.Mvvm;
using System;
using System.Linq.Expressions;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class CategoryOption : BindableBase, IComparable
    {
        private bool _IsSelected;

        public string OptionName { get; set; }
        public string OptionDisplay { get; set; }
        public string ImageIcon { get; set; }
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                // The change notification is raised on every set, even when the value is
                // unchanged.
                this._IsSelected = value;
                this.OnPropertyChanged(() => this.IsSelected);
            }
        }

        /// <summary>
        /// Ordering uses string.CompareTo on OptionDisplay, which is culture-sensitive. A null
        /// argument ranks before this option, and any argument that is not a CategoryOption throws
        /// ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            CategoryOption otherCategoryOption = obj as CategoryOption;
            if (otherCategoryOption != null)
            {
                return this.OptionDisplay.CompareTo(otherCategoryOption.OptionDisplay);
            }

            throw new System.ArgumentException("Object is not a CategoryOption");
        }
    }
}
