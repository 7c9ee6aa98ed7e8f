/*
 * Mirrors the data panel for the models tree. It keeps the navigator's primary selected node
 * current with TreeViewModels whenever the current segment changes. The subscription to the
 * default view of the view model's Segments exists only between Loaded and Unloaded. An update
 * takes effect only while this panel's accordion item is selected. The tree's selected item is
 * then mapped through NavigationManager, and the navigator is set to null if nothing is selected.
 */
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.Controls.Navigation;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel;
using CommonServiceLocator;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Views.NavItems
{
	/// <summary>
	/// Interaction logic for Models.xaml
	/// </summary>
	[System.ComponentModel.Composition.Export]
	public partial class Models : UserControl, ISupportSelectedNode
	{
		/// <summary>
		/// Resolved on each access from the ObjectDataProvider resource named ViewModel; null if it
		/// is absent or holds something else.
		/// </summary>
		private ProjectViewModel ProjectViewModel
		{
			get
			{
				ProjectViewModel viewModel = null;
				ObjectDataProvider objectProvider = TryFindResource("ViewModel") as ObjectDataProvider;
				if(objectProvider != null)
				{
					viewModel = objectProvider.Data as ProjectViewModel;
				}
				return viewModel;
			}
		}
		public Models()
		{
			InitializeComponent();
			Loaded += Models_Loaded;
			Unloaded += Models_Unloaded;
		}

		private void Models_Loaded(object sender, RoutedEventArgs e)
		{
			// Hookup event handler.
			CollectionViewSource.GetDefaultView(ProjectViewModel.Segments).CurrentChanged += Segments_CurrentChanged;
		}

		/// <summary>
		/// Removes the handler added on load; because the view model is fetched again here, the
		/// resource must still resolve to the same Segments.
		/// </summary>
		private void Models_Unloaded(object sender, RoutedEventArgs e)
		{
			// Unhook event handler.
			CollectionViewSource.GetDefaultView(ProjectViewModel.Segments).CurrentChanged -= Segments_CurrentChanged;
		}

		private void Segments_CurrentChanged(object s, EventArgs _)
		{
			UpdatePrimarySelectedNode();
		}

		public Node GetSelectedNode()
		{
			return TreeViewModels.SelectedItem as Node;
		}

		public void UpdatePrimarySelectedNode()
		{
			// Active check
			var item = MyVisualTreeHelper.FindAncestor<AccordionItem>(this);
			// The update is skipped when this control is not inside an accordion item or that item
			// is collapsed.
			if(item != null && item.IsSelected)
			{
				Node selectedNode = GetSelectedNode();

				// This panel writes to the concrete Navigator it gets from the service locator.
				Navigator navigator = (Navigator)ServiceLocator.Current.GetInstance<INavigator>();
				if(selectedNode != null)
				{
					navigator.PrimarySelectedNode = NavigationManager.GetSelectedNode(selectedNode);
				}
				else
				{
					navigator.PrimarySelectedNode = null;
				}
			}
		}
	}
}
