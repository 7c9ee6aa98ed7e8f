/*
 * Opens, previews, edits and creates composite collections as windows, and turns tokens into
 * standalone docking windows. CompositeManager is exported through MEF as ICompositeManager and
 * builds one CompositeVM in its constructor; every lookup, copy and creation goes through that
 * shared view model. Before opening a window, the view and editor launches check the
 * ProjectController's opened-window dictionary, which is keyed by the current segment and the
 * composite ID. Docking windows report moves and drops to the manager, which raises events
 * carrying the cursor's screen position. CompositeListImpl gives each editor a narrowed view of
 * the shared CompositeVM, an optional catalog folder and an optional catalog node.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using CommonServiceLocator;
using Solrotec.LossReserving.CompositeManager.API;
using Solrotec.LossReserving.CompositeManager.Common;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.CompositesViewModel;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Prism.Events;
using Segment = Solrotec.LossReserving.UI.ViewModel.Segment;
using Belnevan.Client.Common.Events;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;


namespace Solrotec.LossReserving.CompositeManager
{
    /// <summary>
    /// Carries either a dragged docking window or a bare token, together with a screen point.
    /// </summary>
    public class DockingWindowEventArgs
    {
        public IDockingWindow Window { get; set; }
        public Token Token { get; set; }
        public Point ScreenPoint { get; set; }

        /// <summary>
        /// gets a token regardless of if its from a dockable window or NodeInteraction
        /// </summary>
        public Token GetToken()
        {
            // When both are set, the window's token wins. The Token property only matters when no
            // window is attached.
            if (Window != null)
                return Window.Token;
            return Token;
        }
    }

    /// <summary>Handles a docked window being moved over or dropped on the collection windows.</summary>
    public delegate void DockingWindowEventHandler(DockingWindowEventArgs args);
   
    [Export(typeof(ICompositeManager))]
    public sealed class CompositeManager : ICompositeManager
    {
        public CompositeVM MyViewModel => _MyViewModel;

        /// <summary>
        /// Assigned once in the constructor and shared by every editor and preview this manager
        /// creates.
        /// </summary>
        private CompositeVM _MyViewModel;
        /// <summary>
        /// Resolves through the service locator on every access instead of caching a reference.
        /// </summary>
        public static ICompositeManager Instance => ServiceLocator.Current.GetInstance<ICompositeManager>();
        IEventAggregator _eventAggregator;

        [ImportingConstructor]
        public CompositeManager(IEventAggregator eventAggregator)
        {
            _MyViewModel = new CompositeVM();
            _eventAggregator = eventAggregator;

            _eventAggregator.GetEvent<NavigationSourceChangedEvent>().Subscribe(OnNavigationServiceChanged);


        }
        void OnNavigationServiceChanged(INavigationSource obj)
        {
            
        }

        public void Invalidate()
        {
            _MyViewModel.Invalidate();
        }

        public void NotifyWindowDrop(IDockingWindow w)
        {
            // GetCursorPos fills a System.Drawing.Point with the cursor's screen coordinates at
            // the moment of notification, and the next lines copy them into a WPF Point.
            var cursorPoint = new System.Drawing.Point();
            Win32Api.GetCursorPos(ref cursorPoint);

            
            // Token is left unset, so handlers reach the token through GetToken. The
            // null-conditional invoke means nothing happens when no handler is attached.
            DockingWindowDropped?.Invoke( new DockingWindowEventArgs() {ScreenPoint = new Point(cursorPoint.X, cursorPoint.Y) , Window = w} );
        }
        public void NotifyWindowMoved(IDockingWindow w)
        {
            var cursorPoint = new System.Drawing.Point();
            Win32Api.GetCursorPos(ref cursorPoint);

            DockingWindowMoved?.Invoke(new DockingWindowEventArgs() { ScreenPoint = new Point(cursorPoint.X, cursorPoint.Y), Window = w });
        }
        public event DockingWindowEventHandler DockingWindowMoved;
        public event DockingWindowEventHandler DockingWindowDropped;


        public async Task<System.Windows.Controls.Control> CreateWindow(Token token, LossReserving.UI.ViewModel.Segment segment = null)
        {
            // SingleOrDefault throws if two providers accept the same segment and token, and it
            // gives null when none does. The providers are asked with the segment as passed, which
            // may still be null because the current-segment fallback happens afterwards.
            var creator = ServiceLocator.Current.GetAllInstances<ISupportTokens>().Where(t => t.CanAccept(segment, token)).SingleOrDefault();

            if (creator == null)
                throw new InvalidOperationException("Token cannot be accepted.");

            var controller = ServiceLocator.Current.GetInstance<ProjectController>();
            if(segment == null)
                segment = controller.ProjectVM.CurrentLOB;
            var w = await creator.GetObjectForToken(segment, token);
            
            if (w != null)
            {
                // Making the returned control its own focus scope gives it a logical focus that is
                // separate from the window hosting it.
                FocusManager.SetIsFocusScope(w, true);
                    // Currently, need to do this otherwise grid has no keyboard focus
            }
            return w;
        }

        /// <summary>
        /// Returns false on every path, whether it activates an existing window, opens a new one or
        /// does nothing.
        /// </summary>
        public bool LaunchCompositeView(int CompositeID, string CompositeName,IEnumerable<string> path)
        {
            var controller = ServiceLocator.Current.GetInstance<ProjectController>();
            var currentSegment = controller.ProjectVM.CurrentLOB;

            if (currentSegment == null)
            {
                System.Windows.MessageBox.Show("An Arius file must have at least one segment. \nPlease go to Project Settings and create a segment before opening a collection.", "Arius",MessageBoxButton.OK,MessageBoxImage.Asterisk);
                return false;
            }

            // Tuple equality compares both components. With composite 7 already open for segment
            // S, a second call for (S, 7) restores and activates that window instead of opening
            // another.
            var key = new Tuple<Segment, int>(currentSegment, CompositeID);
            if (controller.OpenedCompositeWindowDictionary.ContainsKey(key))
            {
                var window = controller.OpenedCompositeWindowDictionary[key];
                if (window.WindowState == WindowState.Minimized)
                    window.WindowState = WindowState.Normal;
                window.Activate();
                return false;
            }

            // If the ID is unknown, no window opens and no message is shown.
            var cvm = MyViewModel.FindCompositeView(CompositeID);

            if (cvm != null)
            {
                var ctx = new CompositeEditorVM(new CompositeListImpl(MyViewModel, null, null), cvm, _eventAggregator, CompositeID) { Name = CompositeName };
                // Opened with true as the third argument, while the editor launches pass false.
                // LaunchCompositeEditor replaces any window whose ViewModeOnly flag is set.
                var editorWindow = new CompositeWindow(ctx, _eventAggregator, true);

                // Only the last path element is used. For the path ["Root", "Pricing"] and the
                // name "Q1", the title becomes "Pricing > Q1". A blank last element leaves the
                // plain name.
                if (path != null && !String.IsNullOrWhiteSpace(path.LastOrDefault()))
                    ctx.Name = path.LastOrDefault() + " > " + CompositeName;

                editorWindow.Show();
                
                editorWindow.AddToOpenedCompositeWindowsList();  // Given that we don't want two windows open for the same collection, this method will reference the collection with a tuple.
            }

            return false;
        }

        public async Task<UserControl> GetCompositeControl(int CompositeID, string CompositeName)
        {
            var cvm = MyViewModel.FindCompositeView(CompositeID);
            if (cvm != null)
            {
                var ctx = new CompositeEditorVM(new CompositeListImpl(MyViewModel, null, null), cvm, _eventAggregator, CompositeID) { Name = CompositeName };
                // Sets the name column width from the composite's components before the preview is
                // built.
                ctx.NameWidth = CommonCode.ReturnPixels(ctx.Components, CommonCode.NameTypes.CvmComponent);
                return new View.CompositePreview(ctx);
            }
            else
            {
                return null;
            }
        }

        public ObservableCollection<ICompositeElement> GetCollectionItems(int compositeId)
        {
            var cvm = MyViewModel.FindCompositeView(compositeId);
            if (cvm != null)
            {
                // Returns the collection held by the found composite. An unknown ID gives null
                // rather than an empty collection.
                return cvm.Composites;
            }
            else
            {
                return null;
            }
        }
        public ICompositeView GetCompositeView(string compositeId)
        {
            int id;
            // NumberStyles.Any accepts group separators and whitespace, so "1,000" becomes 1000. A
            // non-numeric ID returns null instead of throwing.
            if (!int.TryParse(compositeId, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out id))
                return null;

            return MyViewModel.FindCompositeView(id);
        }

        /// <summary>
        /// Unlike the view launch, this passes compositeNode into the list adapter, so the editor
        /// can rename the matching catalog entry.
        /// </summary>
        public bool LaunchCompositeEditor(int CompositeID, ICompositeViewReference compositeNode, string CompositeName ="")
        {
            var controller = ServiceLocator.Current.GetInstance<ProjectController>();
            var currentSegment = controller.ProjectVM.CurrentLOB;

            if (currentSegment == null)
            {
                System.Windows.MessageBox.Show("An Arius file must have at least one segment. \nPlease go to Project Settings and create a segment before editing a collection.", "Arius", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            var key = new Tuple<Segment, int>(currentSegment, CompositeID);
            if (controller.OpenedCompositeWindowDictionary.ContainsKey(key))
            {
                var window = controller.OpenedCompositeWindowDictionary[key];

                // The cast assumes every entry in the dictionary is a CompositeWindow. Any other
                // window type throws InvalidCastException here.
                var compositeWindow = (CompositeWindow)window;
                //This is a little hokey, but basically we need to see if the existing opened composite window is a view-only
                //version.  If it is, we need to close it and create a new one first and then open it up.
                if (compositeWindow.ViewModeOnly)
                {
                    compositeWindow.Close();
                    // Removing the entry frees the key, so the new editor window can register
                    // under the same segment and ID.
                    controller.OpenedCompositeWindowDictionary.Remove(key);
                }
                else
                {
                    if (window.WindowState == WindowState.Minimized)
                        window.WindowState = WindowState.Normal;
                    window.Activate();
                    return false;
                }
            }

            var cvm = MyViewModel.FindCompositeView(CompositeID);
            if (cvm != null)
            {
                var ctx = new CompositeEditorVM(new CompositeListImpl(MyViewModel, null, compositeNode), cvm,
                    _eventAggregator, CompositeID) { Name = CompositeName };
                
                var editorWindow = new CompositeWindow(ctx, _eventAggregator, false);

                editorWindow.Show();
                editorWindow.AddToOpenedCompositeWindowsList();  // Given that we don't want two windows open for the same collection, this method will reference the collection with a tuple.
            }

            return false;
        }

        /// <summary>
        /// Builds an editor with composite ID 0 and no existing composite. The folder is passed so
        /// that saving can create both the composite and its catalog node. No opened-window check
        /// is made for this path.
        /// </summary>
        public void LaunchCompositeEditorNew(string CompositeName, ICollectionsFolder folder)
        {
            if (ServiceLocator.Current.GetInstance<ProjectController>().ProjectVM.CurrentLOB == null)
            {
                System.Windows.MessageBox.Show("An Arius file must have at least one segment. \nPlease go to Project Settings and create a segment before adding a collection.", "Arius", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            
            var ctx = new CompositeEditorVM(new CompositeListImpl(MyViewModel,folder, null), (Composite)null, _eventAggregator, 0)
                      {
                          Name = CompositeName
                      };
            var editorWindow = new CompositeWindow(ctx, _eventAggregator, false);
            editorWindow.Show();
        }


        public void CloseAllCollections()
        {
            if (Application.Current == null)
                return;
            // Only CompositeWindows owned by the main window are closed. Windows with no owner,
            // such as those OpenExternal creates, are not in OwnedWindows.
            foreach (Window ownedWindow in Application.Current.MainWindow.OwnedWindows)
            {
                if(ownedWindow is CompositeWindow)
                {
                    ownedWindow.Close();
                }

            }
        }

        public int CopyCollection(string name, int id)
        {
            return MyViewModel.CopyCollection(name, id);
        }

        public ICompositeView CreateCompositeView(string name)
        {
            // Creates an empty composite with a blank description and a 3 by 3 grid.
            return MyViewModel.Create(name, "", 3, 3, new List<CompositeElement>());
        }

        /// <summary>
        /// With a null folder, Find and Create return null. With a null node, Rename does nothing.
        /// </summary>
        private class CompositeListImpl : ICompositeList
        {
            private readonly CompositeVM storage;
            private readonly ICollectionsFolder catalogFolder;

            public CompositeListImpl(CompositeVM compositeVm, ICollectionsFolder folder, ICompositeViewReference compositeNode)
            {
                storage = compositeVm;
                catalogFolder = folder;
                this.catalogNode = compositeNode;
            }

            public Composite Find(string name)
            {
                var value = 0;
                // If the folder holds a collection whose Id is "12", the lookup becomes
                // FindCompositeView(12). A missing folder, a missing name or an Id such as "x"
                // gives null. NumberStyles.Integer rejects "1,000", unlike GetCompositeView.
                var group = catalogFolder?.FindCollectionByName(name);
                if (group == null || !int.TryParse(group.Id, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value))
                    return null;

                return storage.FindCompositeView(value);
            }

            public Composite Create(string name, string description, int rowCount, int columnCount, List<CompositeElement> compositeElements)
            {
                if (catalogFolder == null)
                    return null;
                var composite = storage.Create(name, description, rowCount, columnCount, compositeElements);
                // Replaces the catalog node with the newly created one, so a later Rename targets
                // the new collection and not the node passed to the constructor.
                catalogNode = catalogFolder.CreateCollection(composite.CompositeID.ToString(), name);

                return composite;
            }

            /// <summary>
            /// Set by the constructor or replaced by Create, which is why the field is not
            /// readonly.
            /// </summary>
            private ICompositeViewReference catalogNode;

            public void Rename(string newName)
            {
                if (catalogNode == null)
                    return;
                catalogNode.Name = newName;
            }
        }

        /// <summary>
        /// Data holder for a collection and its parent. The field defaults, such as an ID of -1,
        /// are always overwritten by the constructor.
        /// </summary>
        public class CollectionNodes
        {
            public string ParentName = string.Empty;
            public string ParentID = string.Empty;
            public string CollectionName = string.Empty;
            public int CollectionID = -1;
            public bool IsSystemCollection;
            public CollectionNodes(string theParentName, string theParentID, string theCollectionName, int theCollectionID, bool theIsSystemCollection)
            {
                this.ParentName = theParentName;
                this.ParentID = theParentID;
                this.CollectionName = theCollectionName;
                this.CollectionID = theCollectionID;
                this.IsSystemCollection = theIsSystemCollection;
            }
        }
    }

    public static class OpenExternalWindowHelper
    {
        public static void OpenExternal(View.CompositeCell cell, Segment segment = null)
        {
            // Cells without a view are ignored. A null segment is passed on, and the other
            // overload falls back to the current segment.
            if (cell != null && cell.HasView)
                OpenExternal(cell.Token, segment);
        }

        /// <summary>
        /// Opens a table or view token of the segment (else the current one) in its own window, as
        /// a cell's open does; the table lists open their tables here too.
        /// </summary>
        public static async void OpenExternal(Token windowToken, Segment segment = null)
        {
            // A null token does nothing. With no segment given and none current, the user gets a
            // message and nothing opens.
            if (windowToken != null)
            {
                var controller = ServiceLocator.Current.GetInstance<ProjectController>();
                if(segment == null)
                    segment = controller.ProjectVM.CurrentLOB;

                if (segment == null)
                {
                    System.Windows.MessageBox.Show("An Arius file must have at least one segment. \nPlease go to Project Settings and create a segment before opening an object.", "Arius", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                // Passes the controller a factory that builds the window from a segment and a
                // token. The controller decides when and whether to call it.
                await controller.OpenWindow(segment, windowToken, async (seg, token) =>
                 {
                     // The cast assumes the registered ICompositeManager is this concrete class,
                     // because CreateWindow is not reached through the interface here.
                     var view = await ((CompositeManager)CompositeManager.Instance).CreateWindow(token, seg);

                     var dw = ServiceLocator.Current.GetInstance<IDockingWindowFactory>().Create(view);
                     dw.Token = token;
                     dw.DataTitle = token.Name;
                     dw.CompositeManager = CompositeManager.Instance;

                     // When no view was produced, the factory yields null and the docking window
                     // built above is not returned.
                     if (view == null)
                         return null;

                     if (view.DataContext != null)
                     {
                         // Reflection only checks that the data context has a CompositeTitle
                         // property with a non-null value. That value is never used as the title.
                         var titlePropInfo = view.DataContext.GetType().GetProperty("CompositeTitle");
                         if (titlePropInfo != null)
                         {
                             string title = string.Empty;
                             object compositeTitle = titlePropInfo.GetGetMethod().Invoke(view.DataContext, null);
                             if (compositeTitle != null)
                             {
                                 var viewReference = token as ViewReference;
                                 if (viewReference != null)
                                 {
                                     var type = "Models";
                                     // The Contains check is case-sensitive. For a view named
                                     // "Paid" in segment "Auto", a normal view is titled "Auto >
                                     // Models > Paid", and an aggregation is titled "Models >
                                     // Paid".
                                     var isAggregation = viewReference.IsAggregation || viewReference.DataPath.Contains("Aggregation");
                                     var name = viewReference.Name;
                                     title = (isAggregation) ?
                                         type + " > " + name :
                                         (seg?.Name ?? string.Empty) + " > " + type + " > " + name;
                                     ((Window)dw).Title = title;
                                 }
                             }
                         }
                     }

                     // We really only want that main window to manage external windows, so setting the
                     // "owner" property to null will ensure that the window doesn't get closed by whatever
                     // other happens to be the active owner window.
                     dw.Owner = null;

                     // The cast assumes the factory's product is a WPF Window.
                     return (Window)dw;
                 });
            }
        }
    }
}
