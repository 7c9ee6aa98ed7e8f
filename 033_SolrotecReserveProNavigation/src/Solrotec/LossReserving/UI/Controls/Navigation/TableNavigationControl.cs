/*
 * A WPF user control base that keeps a read-only observable list of list items and a bindable
 * selection flag. Subclasses refill the list through UpdateTableList, so the one collection
 * instance created in the constructor stays in place for any bindings. Changes to IsSelected go
 * from a static callback to an overridable instance hook, which does nothing unless a subclass
 * overrides it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Controls.Navigation
{
    public class TableNavigationControl : UserControl
    {
        /// <summary>
        /// The key is private, so only this class can set the value; outside code reads it through
        /// TableListProperty.DependencyProperty.
        /// </summary>
        private static readonly DependencyPropertyKey TableListProperty =
            DependencyProperty.RegisterReadOnly("TableList", typeof(ObservableCollection<ViewModel.Navigation.ListItemVM>), typeof(TableNavigationControl),
                new PropertyMetadata(null));

        public ObservableCollection<ViewModel.Navigation.ListItemVM> TableList
        {
            get { return (ObservableCollection<ViewModel.Navigation.ListItemVM>)GetValue(TableListProperty.DependencyProperty); }
            private set { SetValue(TableListProperty, value); }
        }

        public TableNavigationControl()
        {
            // The collection is created once here, so UpdateTableList can clear it without a null
            // check.
            this.TableList = new ObservableCollection<ViewModel.Navigation.ListItemVM>();
        }

        /// <summary> 
        /// A boolean to indicate something has been selected 
        /// </summary> 
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected",
            typeof(bool),
            typeof(TableNavigationControl),
            new PropertyMetadata(false, OnIsSelectedChanged)
            );

        /// <summary>
        /// A dependency property callback has to be static, so it casts the sender back to the
        /// control and calls the virtual instance hook.
        /// </summary>
        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TableNavigationControl)d).OnIsSelectedChanged(e);
        }

        protected virtual void OnIsSelectedChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Clears the list and copies the items in one by one instead of replacing the collection,
        /// so anything holding the instance sees the changes; a null list leaves the table empty.
        /// </summary>
        protected void UpdateTableList(IEnumerable<ViewModel.Navigation.ListItemVM> newList)
        {
            this.TableList.Clear();
            if (newList != null)
            {
                foreach (var item in newList)
                    this.TableList.Add(item);
            }
        }
    }
}
