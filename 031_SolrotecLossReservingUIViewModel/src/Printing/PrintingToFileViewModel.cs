using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using Belnevan.Client.Common;
using Newtonsoft.Json;
using Prirebex.Model;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels;
using Solrotec.ReservePro.Services;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    /// <summary>
    /// The print list of the Print to PDF window: the project's printing items (the page setup
    /// first, then tables, graphs, stochastic views and directives in print order), edited by drag
    /// and drop and the window's commands, saved to and loaded from list files and the database,
    /// and kept in the project when the window closes.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PrintingToFileViewModel : BindableBase
    {
        private readonly Lazy<ICompositeManager> _compositeManager;

        [ImportingConstructor]
        public PrintingToFileViewModel(ProjectController projectController, Lazy<ICompositeManager> compositeManager)
        {
            ProjectController = projectController;
            _compositeManager = compositeManager;
            PrintingItems = new ObservableCollection<IPrintingItemViewModel>();
            RemovePrintingItemCommand = new DelegateCommand<IList>(RemovePrintingItems);

            var project = ProjectController.ProjectVM;
            if (project != null)
            {
                SetItems(project.PrintingItemsList);
                Segments = project.SelectedPrintedSegments.ToList();
            }
        }

        public ProjectController ProjectController { get; }

        public ObservableCollection<IPrintingItemViewModel> PrintingItems { get; }

        /// <summary>
        /// Removes the given items; the page setup at the top always stays.
        /// </summary>
        public ICommand RemovePrintingItemCommand { get; }

        /// <summary>
        /// The segments the print job prints.
        /// </summary>
        public List<Segment> Segments { get; set; }

        /// <summary>
        /// The page setup the list starts with.
        /// </summary>
        public PrintingPageSetupItem DefaultPrintingPageSetupItem => GetPrintingPageSetupCompositeItem()?.PageSetupItem;

        public PrintingPageSetupCompositeItem GetPrintingPageSetupCompositeItem()
        {
            return PrintingItems.Select(i => i.PrintingItem).OfType<PrintingPageSetupCompositeItem>().FirstOrDefault();
        }

        /// <summary>
        /// True when the list holds a table or graph; directives alone print nothing.
        /// </summary>
        public bool HasPrintableItems()
        {
            return PrintingItems.Any(i => i.IsPrintable());
        }

        /// <summary>
        /// The items printed for each segment: all but the aggregation views, which belong to the
        /// project as a whole.
        /// </summary>
        public IEnumerable<IPrintingItemViewModel> GetSegmentLevelItems()
        {
            return PrintingItems.Where(i => !((i.PrintingItem as PrintingPageStochasticItem)?.IsAggregation ?? false)).ToList();
        }

        /// <summary>
        /// The directive goes under the last selected item, or at the end when none is selected.
        /// </summary>
        public void AddPrintingDirective(PrintingDirectiveItemViewModel directiveItem)
        {
            var selected = PrintingItems.LastOrDefault(i => i.IsSelected);
            Insert(selected == null ? PrintingItems.Count : PrintingItems.IndexOf(selected) + 1, directiveItem);
        }

        /// <summary>
        /// A dropped collections-tree node adds the tables and views of the collections it is
        /// or holds (two levels down), under the row at index (-1: at the end).
        /// </summary>
        public void DropTarget(NavNodeElement node, int index)
        {
            var collections = new[] { node }.Concat(node.Children).Concat(node.Children.SelectMany(n => n.Children))
                .Where(n => n.NodeType == NavNodeElement.ItemType.COLLECTION);
            var tokens = collections.SelectMany(n => _compositeManager.Value.GetCollectionItems(n.Id) ?? Enumerable.Empty<ICompositeElement>())
                .Select(e => e.Token)
                .Where(t => t != null)
                .ToList();
            foreach (var token in tokens)
            {
                if (DropTarget(token, index) && index >= 0)
                {
                    index++;
                }
            }
        }

        /// <summary>
        /// A dropped table (graph when the id or token says so) or stochastic view goes under the
        /// row at index (-1: at the end). Other tokens are not printable and are ignored.
        /// </summary>
        public bool DropTarget(Token token, int index)
        {
            IPrintingItemViewModel item;
            var rpToken = token as RPToken;
            var view = token as ViewReference;
            if (rpToken != null)
            {
                var graph = XEngine.IsIDForGraph(rpToken.Id) || !string.IsNullOrEmpty(rpToken.GraphType);
                var pageItem = graph
                    ? new PrintingPageDeterministicGraphItem(rpToken.Id, rpToken.Name) { GraphType = rpToken.GraphType }
                    : (PrintingPageDeterministicItem)new PrintingPageDeterministicTableItem(rpToken.Id, rpToken.Name);
                item = new PrintingDeterministicItemViewModel(pageItem, GetTableName);
            }
            else if (view != null && view.ViewType != null)
            {
                item = new PrintingStochasticItemViewModel(new PrintingPageStochasticItem(view.Name, view.ViewType, view.Id, view.DataPath, view.Name, view.Tag, view.IsAggregation));
            }
            else
            {
                return false;
            }

            Insert(index < 0 ? PrintingItems.Count : index + 1, item);
            return true;
        }

        /// <summary>
        /// Rows dragged inside the list go, in list order, under the target row (null: to the
        /// end). A drop on one of the dragged rows changes nothing.
        /// </summary>
        public void MovePrintingItemsUnderSelectedItem(IPrintingItemViewModel target, List<IPrintingItemViewModel> items)
        {
            if (target != null && items.Contains(target))
            {
                return;
            }

            var moved = Detach(items);
            var at = target == null ? PrintingItems.Count : PrintingItems.IndexOf(target) + 1;
            moved.ForEach(i => PrintingItems.Insert(at++, i));
        }

        /// <summary>
        /// The selected rows, in list order, start at index afterwards.
        /// </summary>
        public void MovePrintingItemUp(int index, List<IPrintingItemViewModel> items)
        {
            var moved = Detach(items);
            moved.ForEach(i => PrintingItems.Insert(index++, i));
        }

        /// <summary>
        /// The selected rows, in list order, end at index afterwards.
        /// </summary>
        public void MovePrintingItemDown(int index, List<IPrintingItemViewModel> items)
        {
            var moved = Detach(items);
            var at = index - moved.Count + 1;
            moved.ForEach(i => PrintingItems.Insert(at++, i));
        }

        /// <summary>
        /// Writes the list to a printing list file (.aplst).
        /// </summary>
        public void SavePrintingList(string fileName)
        {
            PrintingHelper.SavePrintList(fileName, PrintingItems.Select(i => i.PrintingItem));
        }

        /// <summary>
        /// Replaces the list with the one in a printing list file.
        /// </summary>
        public void LoadPrintingList(string fileName)
        {
            SetItems(PrintingHelper.LoadPrintList(fileName, GetTableName));
        }

        /// <summary>
        /// Replaces the list with an Export to PDF list chosen from the enterprise database (the
        /// JSON form of the list file). The workspace chosen in the dialog is put back afterwards.
        /// </summary>
        public async Task LoadListFromDb()
        {
            await ProjectController.InitializeZentaBexIntegration();
            var workspace = ProjectController.SelectedWorkspace;

            var vm = new LoadExportListFromDbViewModel(ExportListType.PrintToPdf, ProjectController);
            var confirmation = new Confirmation { Content = vm, Title = "Load Export to PDF list from Database" };
            ProjectController.OpenLoadListFromDbWindowRequest.Raise(confirmation);
            if (!confirmation.Confirmed)
            {
                return;
            }

            var data = vm.TheSelectedExportList.ListData;
            if (!string.IsNullOrEmpty(data))
            {
                SetItems(PrintingHelper.LoadPrintList(JsonConvert.DeserializeXNode(data).Root));
            }
            ProjectController.SelectedWorkspace = workspace;
        }

        /// <summary>
        /// Keeps the list, with its page setup as the project's, in the project.
        /// </summary>
        public void SavePrintingItems()
        {
            var project = ProjectController.ProjectVM;
            if (project == null)
            {
                return;
            }

            project.PrintingItemsList = PrintingItems.Select(i => i.PrintingItem).ToList();
            var setup = GetPrintingPageSetupCompositeItem();
            if (setup != null)
            {
                project.PrintingPageSetupItem = setup.PageSetupItem;
                project.PrintingPageTitlesItem = setup.PageTitlesItem;
                project.PrintingPrintOptionsItem = setup.PrintOptionsItem;
            }
        }

        private void SetItems(IEnumerable<PrintingItem> items)
        {
            PrintingItems.Clear();
            foreach (var item in items)
            {
                var vm = CreateItemViewModel(item);
                if (vm != null)
                {
                    PrintingItems.Add(vm);
                }
            }
        }

        private IPrintingItemViewModel CreateItemViewModel(PrintingItem item)
        {
            switch (item)
            {
                case PrintingDirectiveItem directive:
                    return new PrintingDirectiveItemViewModel(directive);
                case PrintingPageDeterministicItem deterministic:
                    return new PrintingDeterministicItemViewModel(deterministic, GetTableName);
                case PrintingPageStochasticItem stochastic:
                    return new PrintingStochasticItemViewModel(stochastic);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The catalogue name of a table (of the table a graph id belongs to); empty when the
        /// library has no such table.
        /// </summary>
        private string GetTableName(int rpid)
        {
            var odm = ProjectController.ProjectVM?.ObjectDefinitionManager;
            var entry = odm?.GetCatalogEntry(rpid, DataObjectType.Unknown)
                ?? (XEngine.IsIDForGraph(rpid) ? odm?.GetCatalogEntry(rpid % 1000000000, DataObjectType.Unknown) : null);
            return entry?.Name ?? string.Empty;
        }

        /// <summary>
        /// Never above the page setup, which stays first.
        /// </summary>
        private void Insert(int index, IPrintingItemViewModel item)
        {
            PrintingItems.Insert(Math.Max(index, Math.Min(1, PrintingItems.Count)), item);
        }

        /// <summary>
        /// Takes the given rows out of the list and returns them in list order; the page setup is
        /// never taken.
        /// </summary>
        private List<IPrintingItemViewModel> Detach(IEnumerable<IPrintingItemViewModel> items)
        {
            var moved = PrintingItems.Where(i => items.Contains(i) && !(i.PrintingItem is PrintingPageSetupCompositeItem)).ToList();
            moved.ForEach(i => PrintingItems.Remove(i));
            return moved;
        }

        private void RemovePrintingItems(IList items)
        {
            Detach(items.OfType<IPrintingItemViewModel>().ToList());
        }
    }
}
