/*
 * Presents one cached list of composites, merged from two data objects that ObjectManager looks up
 * by export ID: one holds user views and one holds system views. Creating and copying go through
 * the user data object and then call Invalidate, so the next read of AllComposites rebuilds the
 * merged list and bound views are notified. Lookups walk the cached list by CompositeID. The
 * private copy and delete handlers check the argument's position in that list before telling the
 * main window that navigation changed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.ViewModel;
using static Solrotec.LossReserving.UI.ViewModel.eDataObjectType;

namespace Solrotec.LossReserving.CompositeManager
{
    public class CompositeVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Cached merged list, where null means the next AllComposites read rebuilds it.
        /// </summary>
        private List<Composite> _allComposites;

        /// <summary>
        /// Looked up again on every access, so it reflects whatever object ObjectManager currently
        /// holds.
        /// </summary>
        private CompositeVMData UserData
        {
            get { return ObjectManager.Instance.FindObjectFromExportID(Composite_Views) as CompositeVMData; }
        }

        private CompositeVMData SystemData
        {
            get { return ObjectManager.Instance.FindObjectFromExportID(System_Composite_Views) as CompositeVMData; }
        }

        public List<Composite> AllComposites
        {
            get
            {
                if (_allComposites == null)
                {
                    var user = UserData == null ? Enumerable.Empty<Composite>() : UserData.AllComposites;
                    var system = SystemData == null ? Enumerable.Empty<Composite>() : SystemData.AllComposites;
                    // Union drops duplicates by Composite's default equality and keeps first-seen
                    // order, so user composites come before system ones.
                    _allComposites = user.Union(system).ToList();
                }

                return _allComposites;
            }
        }

        public CompositeVM()
        {
        }

        /// <summary>
        /// Clears the cache before notifying, so a binding that re-reads AllComposites gets a list
        /// rebuilt from both data objects.
        /// </summary>
        public void Invalidate()
        {
            _allComposites = null;
            OnPropertyChanged("AllComposites");
        }

        public Composite Create(string name, string description, int rowCount, int columnCount,
            List<CompositeElement> compositeElements)
        {
            var result = UserData.Create(name, description, rowCount, columnCount, compositeElements);
            Invalidate();
            return result;
        }

        /// <summary>
        /// Returns the zero-based position in the merged list of the first entry with the same
        /// CompositeID, or -1; a match on the third entry gives 2.
        /// </summary>
        public int CompositeAlreadyExists(Composite C)
        {
            var Num = 0;
            foreach (var Composite in AllComposites)
            {
                if (C.CompositeID == Composite.CompositeID)
                    return Num;
                Num++;
            }

            return -1;
        }
        //Finds the composite with the given composite ID
        public Composite FindCompositeView(int CompositeID)
        {
            if (AllComposites != null)
                foreach (Composite T in AllComposites)
                {
                    if (T.CompositeID == CompositeID)
                        return T;
                }

            return null;
        }


        /// <summary>
        /// Returns -1 when no user data object is registered.
        /// </summary>
        public int NextCompositeID()
        {
            if (UserData == null)
                return -1;
            else
                return UserData.NextCompositeID();
        }


        public Composite NewCompositeView(Composite PreCreated = null)
        {
            var composite = PreCreated;
            if (composite == null)
                composite = new Composite("", NextCompositeID(), "");
            return composite;
        }

        public int CopyCollection(string NewName, int ID)
        {
            var result = UserData.CopyComposite(NewName, ID, SystemData);
            // Invalidate after the copy so the copied entry shows up in the rebuilt list.
            Invalidate();
            return result;
        }

        private void Copy(object parameter)
        {
            var index = AllComposites.IndexOf(parameter as Composite);
            // IndexOf gives -1 for a null argument or one that is not a Composite, so nothing
            // happens then.
            if (index > -1 && index < AllComposites.Count)
            {
                // The call binds at runtime, so the registered window must expose
                // NotifyNavigationChanged.
                dynamic DOC = ServiceLocator.Current.GetInstance<Window>("MainWindow");
                DOC.NotifyNavigationChanged();
            }
        }

        private bool CanCopy(object parameter)
        {
            return true;
        }

        private void Delete(object parameter)
        {
            var index = AllComposites.IndexOf(parameter as Composite);
            if (index > -1 && index < AllComposites.Count)
            {
                // Removes the entry from the cached list only, so the next Invalidate rebuilds the
                // list from both data objects.
                AllComposites.RemoveAt(index);
                var DOC = ServiceLocator.Current.GetInstance<Window>("MainWindow") as dynamic;
                DOC.NotifyNavigationChanged();
            }
        }

        private bool CanDelete(object parameter)
        {
            return true;
        }

        private void Edit(object parameter)
        {
        }

        private bool CanEdit(object parameter)
        {
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Raises the event only when there is at least one subscriber.
            if (null != PropertyChanged) {
            	PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }}
}
