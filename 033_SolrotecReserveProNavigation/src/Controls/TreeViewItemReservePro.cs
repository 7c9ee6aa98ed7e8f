/*
 * Builds a WPF tree view in which every generated item container, at any depth, is a
 * TreeViewItemReservePro. Once loaded, each item moves its "Hl" rectangle left by the item's own
 * horizontal offset inside the tree, so the highlight starts at the tree's left edge.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solrotec.LossReserving.UI.Controls;
using Belnevan.Client.Common;
using Prirebex.Model;
using System.Collections.Generic;
using Solrotec.ReservePro.Service.Domain;
using System.Windows.Media;

namespace Solrotec.ReservePro.Navigation.Controls
{
	public class TreeViewItemReservePro : TreeViewItem
	{
		public TreeViewItemReservePro() {
			Loaded += TreeViewItemReservePro_Loaded;
		}

		private void TreeViewItemReservePro_Loaded(object sender, RoutedEventArgs e) {
			// TransformToAncestor needs the item to be loaded inside a TreeViewReservePro.
			var tree = MyVisualTreeHelper.FindAncestor<TreeViewReservePro>(this);
			var transform = this.TransformToAncestor(tree);
			var offset = transform.Transform(new Point(0, 0));

			var highlight = FrameworkExtension.FindName<System.Windows.Shapes.Rectangle>(this, "Hl");
			// For example, an item indented 38 px gets Canvas.Left of -38.
			if (highlight != null)
				Canvas.SetLeft(highlight, 0 - offset.X);
		}

		/// <summary>
		/// Child items get this same type, so the alignment applies at every nesting level.
		/// </summary>
		protected override DependencyObject GetContainerForItemOverride() {
			return new TreeViewItemReservePro();
		}

		protected override void OnMouseDoubleClick(MouseButtonEventArgs e) {
			base.OnMouseDoubleClick(e);
			var isLeaf = ((NavigationTree) DataContext).IsLeaf;
		}

		private static Dictionary<DataObjectType, string> labels = new Dictionary<DataObjectType, string>{
			{ DataObjectType.Input, 	"RP Input" },
			{ DataObjectType.Exhibit, 	"Exhibit" },
			{ DataObjectType.Method, 	"Method" },
			{ DataObjectType.Report, 	"Report" },
		};
	}

	public class TreeViewReservePro : TreeView
	{
		/// <summary>
		/// Root items use this type too.
		/// </summary>
		protected override DependencyObject GetContainerForItemOverride() {
			return new TreeViewItemReservePro();
		}
	}
}
