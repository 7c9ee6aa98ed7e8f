using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Belnevan.Client.Common;
using Prirebex.Model;
using Prism.Events;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Printing;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;

namespace Solrotec.LossReserving.UI.ViewModel.Navigation
{
    /// <summary>
    /// Base of the table lists: turns tokens and the collections of the collections tree into
    /// list rows of the current project.
    /// </summary>
    public class TableListViewModel : DependencyObject
    {
        /// <summary>
        /// Catalogue object types (the codes of DataObjectType) a table list tells apart.
        /// </summary>
        public enum ItemType
        {
            DevelopmentTriangle = (int)DataObjectType.Triangle,
            Exhibit = (int)DataObjectType.Exhibit,
            OtherReport = (int)DataObjectType.Report,
            GraphItem = (int)DataObjectType.Chart
        }

        private const string ImagesPath = "pack://application:,,,/Solrotec.LossReserving.UI.Views;component/Images/";

        protected readonly Lazy<ICompositeManager> CompositeManager;
        protected readonly IEnumerable<Lazy<ISupportTokens>> TokenHandlers;
        protected readonly Window MainWindow;
        protected readonly IDockingWindowFactory DockingWindowFactory;
        protected readonly IEventAggregator EventAggregator;

        public TableListViewModel(Lazy<ICompositeManager> lazyCompositeManager, IEnumerable<Lazy<ISupportTokens>> tokenHandlers,
            Window mainWindow, IDockingWindowFactory dockwinfactory, IEventAggregator eventAggregator)
        {
            CompositeManager = lazyCompositeManager;
            TokenHandlers = tokenHandlers;
            MainWindow = mainWindow;
            DockingWindowFactory = dockwinfactory;
            EventAggregator = eventAggregator;
        }

        /// <summary>
        /// The tree icon of a table token by its catalogue type; graph ids get the graph icon.
        /// Other tokens get none here.
        /// </summary>
        public static string GetIconPath(Token token)
        {
            var rpToken = token as RPToken;
            if (rpToken == null)
                return null;

            if (XEngine.IsIDForGraph(rpToken.Id))
                return ImagesPath + "graph_forTree_16.png";

            switch (XEngine.GetDataObjectType(rpToken.Id))
            {
                case DataObjectType.Triangle:
                    return ImagesPath + "triangle_forTree_16.png";
                case DataObjectType.Exhibit:
                    return ImagesPath + "exhibit_forTree_16.png";
                case DataObjectType.Method:
                case DataObjectType.Assumption:
                    return ImagesPath + "method_forTree_16.png";
                case DataObjectType.Report:
                    return ImagesPath + "report_forTree_16.png";
                case DataObjectType.Scalar:
                    return ImagesPath + "scalar_16.png";
                default:
                    return null;
            }
        }

        /// <summary>
        /// The ReservePro project of the current segment, or null.
        /// </summary>
        protected Project GetCurrentProject()
        {
            return PrintingHelper.GetCurrentProject();
        }

        /// <summary>
        /// One row per element of the collection the node stands for, in the collection's order;
        /// none when the composite is unknown.
        /// </summary>
        protected IEnumerable<ListItemVM> GetCollectionItems(NavNodeElement node, Project project)
        {
            var elements = CompositeManager.Value.GetCollectionItems(node.Id);
            if (elements == null)
                return Enumerable.Empty<ListItemVM>();

            return elements.Where(e => e.Token != null).Select(e => CreateListItem(e.Token, project)).ToList();
        }

        /// <summary>
        /// A table row for a table token (named as the token, else as the catalogue entry),
        /// otherwise a stochastic row for the view the token references.
        /// </summary>
        protected virtual ListItemVM CreateListItem(Token token, Project project)
        {
            ListItemVM item;
            var rpToken = token as RPToken;
            if (rpToken != null)
            {
                var entry = project?.GetCatalogEntry(rpToken.Id);
                var element = new NavNodeElement
                {
                    Id = rpToken.Id,
                    Name = string.IsNullOrEmpty(token.Name) ? entry?.Name : token.Name,
                    NodeType = NavNodeElement.ItemType.OBJECT
                };
                item = new RPListItemVM(element) { CatalogRef = entry?.CatalogRef };
            }
            else
            {
                var viewReference = token as ViewReference;
                var node = new Node
                {
                    Title = token.Name,
                    DataPath = viewReference?.DataPath,
                    ViewType = viewReference?.ViewType,
                    Tag = viewReference?.Tag
                };
                item = new StochasticListItemVM(node, viewReference != null && viewReference.IsCompilation);
            }
            item.Token = token;
            return item;
        }
    }
}
