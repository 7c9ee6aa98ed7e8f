/*
 * Contract for managing composite views: creating, opening, copying and closing them and listing
 * their elements. It also handles docking window drops, moves and invalidation.
 */
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Belnevan.Client.Common.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Common
{
    public interface ICompositeManager
    {
        void NotifyWindowDrop(IDockingWindow window);
        void NotifyWindowMoved(IDockingWindow w);
        void Invalidate();

        /// <summary>
        /// Elements come back as an ObservableCollection, so bound views can follow later additions
        /// and removals.
        /// </summary>
        ObservableCollection<ICompositeElement> GetCollectionItems(int compositeId);
        ICompositeView CreateCompositeView(string name);
        /// <summary>
        /// This lookup takes a string id, while the other composite calls take an int CompositeID.
        /// </summary>
        ICompositeView GetCompositeView(string compositeId);
        Task<UserControl> GetCompositeControl(int CompositeID, string CompositeName);

        /// <summary>Opens a collection in the composite editor.</summary>
        bool LaunchCompositeEditor(int CompositeID, ICompositeViewReference compositeNode, string CompositeName = "");

        void LaunchCompositeEditorNew(string CompositeName, ICollectionsFolder folder);
        void CloseAllCollections();

        int CopyCollection(string name, int id);

        bool LaunchCompositeView(int CompositeID, string CompositeName, IEnumerable<string> path);
    }
}
