/*
 * Edits an ordered list of printing levels, holding between one and five of them, and offers add
 * and delete commands. InitPrintingLevels wraps the given models in PrintingLevelViewModel
 * instances, or a single default level when the list is null or empty. It then takes the
 * collection's default view, builds the commands, and subscribes to each level's PropertyChanged.
 * A level's IsOk change raises this object's IsOk through RaiseUpdate. IsOk is true only when
 * _errors is empty and every level reports IsOk. Deleting renumbers the remaining levels so their
 * Level values stay 1..n in list order.
 */
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;


namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    public class PrintingPagePrintLevelChangeViewModel : BindableBase, IDataErrorInfo
    {
        readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        ObservableCollection<PrintingLevelViewModel> _printingLevels = new ObservableCollection<PrintingLevelViewModel>();

        public PrintingPagePrintLevelChangeViewModel(List<PrintingLevel> printingLevels)
        {
            InitPrintingLevels(printingLevels);
        }

        public PrintingPagePrintLevelChangeViewModel(PrintingPagePrintLevelItem item)
        {
            InitPrintingLevels(item.PrintingLevels);
        }

        #region getters and properties

        public bool IsOk
        {
            get 
            {
                if (_errors.Count > 0) return false;

                bool allLevelAreOk = PrintingLevels.All(pl => pl.IsOk);
                return allLevelAreOk;
            }
        }

        public List<PrintingLevelViewModel> PrintingLevels
        {
            get
            {
                // Returns a new List on every call, so changes to the returned list do not reach
                // the underlying collection.
                return _printingLevels.ToList();
            }
        }

        public ICollectionView PrintingLevelItems { get; private set; }

        public ICommand AddPrintingLevelCommand { get; private set; }
        public ICommand DeletePrintingLevelCommand { get; private set; }

        protected void InitPrintingLevels(List<PrintingLevel> vmList = null)
        {
            if (_printingLevels == null)
            {
                _printingLevels = new System.Collections.ObjectModel.ObservableCollection<PrintingLevelViewModel>();
            }

            // Initialisation runs only once. When the collection already has items, it returns
            // here before the view, the commands or the subscriptions are set up.
            if (_printingLevels.Count > 0) return;

            if (vmList == null)
            {
                PrintingLevelViewModel vm = new PrintingLevelViewModel(PrintingLevel.DefaultPrintingLevel());
                _printingLevels.Add(vm);
            }
            else if (vmList.Count == 0)
            {
                PrintingLevelViewModel vm = new PrintingLevelViewModel(PrintingLevel.DefaultPrintingLevel());
                _printingLevels.Add(vm);
            }
            else
            {
                // Each model level gets its own new view model, kept in the order of the input
                // list.
                foreach (PrintingLevelViewModel v in vmList.Select(vm => new PrintingLevelViewModel(vm)))
                {
                    _printingLevels.Add(v);
                }
            }

            // GetDefaultView returns the one view shared with any binding on this collection, so
            // its CurrentItem is the selection the delete command acts on.
            PrintingLevelItems = CollectionViewSource.GetDefaultView(_printingLevels);

            DelegateCommand addPrintingLevelCommand = new DelegateCommand(() =>
            {
                // The new level is numbered one past the current count. For example, with 3 levels
                // the new one gets Level 4.
                PrintingLevelViewModel newVm = new PrintingLevelViewModel(new PrintingLevel(this._printingLevels.Count + 1, "Enter name", NumberStyle.Integer, 1));
                _printingLevels.Add(newVm); 
                ICollectionView cv = CollectionViewSource.GetDefaultView(_printingLevels);
                if (cv != null)
                {
                    // Making the new item current means a following delete would remove it.
                    cv.MoveCurrentTo(newVm);
                }
                // Subscribes the new level so that its IsOk changes propagate, the same as for the
                // initial levels.
                newVm.PropertyChanged += vm_PropertyChanged;

                this.RaiseUpdate();
            }, CanAddPrintingLevel);

            this.AddPrintingLevelCommand = addPrintingLevelCommand;

            DelegateCommand deletePrintingLevelCommand = new DelegateCommand(() =>
            {
                ICollectionView cv = CollectionViewSource.GetDefaultView(_printingLevels);
                if (cv == null) return;

                // CanDeletePrintingLevel has already checked that CurrentItem is not null.
                PrintingLevelViewModel currentItem = (PrintingLevelViewModel)cv.CurrentItem;

                // Unsubscribes before removal so the removed level no longer triggers updates.
                currentItem.PropertyChanged -= vm_PropertyChanged;

                this._printingLevels.Remove(currentItem);
                // Closes the gap in numbering. For example, deleting Level 2 from 1,2,3 leaves
                // levels numbered 1,2.
                RenumberPrintingLevels();

                this.RaiseUpdate();
            }, CanDeletePrintingLevel);

            this.DeletePrintingLevelCommand = deletePrintingLevelCommand;

            // The CanExecute state of both commands is re-evaluated whenever the current item of
            // the view changes.
            PrintingLevelItems.CurrentChanged += (s, e) =>
            {
                addPrintingLevelCommand.RaiseCanExecuteChanged();
                deletePrintingLevelCommand.RaiseCanExecuteChanged();
            };

            foreach (PrintingLevelViewModel vm in _printingLevels)
            {
                vm.PropertyChanged += vm_PropertyChanged;
            }
        }

        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsOk changes are forwarded; other level property changes are ignored here.
            if (e.PropertyName == "IsOk")
            {
                this.RaiseUpdate();
            }
        }


        protected bool CanAddPrintingLevel()
        {
            // Caps the list at 5 levels.
            return this._printingLevels.Count < 5;
        }

        protected bool CanDeletePrintingLevel()
        {
            // The last remaining level can never be deleted, and deletion also needs a current
            // item in the view.
            if (this._printingLevels.Count <= 1)
                return false;

            ICollectionView cv = CollectionViewSource.GetDefaultView(this._printingLevels);
            if (cv == null)
                return false;

            if (cv.CurrentItem == null)
                return false;

            return true;
        }

        protected void RenumberPrintingLevels()
        {
            for (int i = 0; i < this._printingLevels.Count; i++)
            {
                this._printingLevels[i].Level = i + 1;
            }
        }
        #endregion

        /// <summary>
        /// Virtual so that derived classes can raise further notifications alongside IsOk.
        /// </summary>
        public virtual void RaiseUpdate()
        {
            base.OnPropertyChanged(() => this.IsOk);
        }

        #region IDataErrorInfo

        public string Error
        {
            get { return string.Empty; }
        }

        public string this[string columnName]
        {
            get
            {
                string result = null;
                // Returns null when there is no entry, which binding treats as valid.
                if (_errors.ContainsKey(columnName))
                {
                    result = _errors[columnName];
                }
                return result;
            }
        }

        #endregion
    }
}
