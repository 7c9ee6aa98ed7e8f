/*
 * A MEF-exported Prism module whose initialization only touches NovusCertificateVM.Deterministic,
 * so that instance exists early. Its private helpers place views in Prism regions. One adds five
 * NavigationObjects views to "NavigationBar" under fixed names. The other adds a floating view to
 * "DesktopRegion", keyed by a numeric id, unless a view with that name is already there.
 */
using CommonServiceLocator;
using Prism.Mef.Modularity;
using Solrotec.ReservePro.Navigation.View;
using Solrotec.ReservePro.Navigation.ViewModel;
using Solrotec.ReservePro.Service;
using Prism;
using Prism.Events;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.ReservePro.Navigation
{
	[ModuleExport("Solrotec.ReservePro.Navigation.Module", typeof(Module))]
	public class Module : IModule
	{
		public void Initialize() {
			//Have to initialize deterministic VM to ensure it exists before listening
			var foo = NovusCertificateVM.Deterministic;
		}

		private void SetupNavigation() {
			var rm = ServiceLocator.Current.GetInstance<IRegionManager>();
			if (!rm.Regions.ContainsRegionWithName("NavigationBar"))	//NavigationBar if not available, then don't register
				return;
			var region = rm.Regions["NavigationBar"];

			// Context is set again before each Add. The second Add argument becomes the view's
			// name in the region.
			region.Context = "RP Inputs";
			region.Add(ServiceLocator.Current.GetInstance<NavigationObjects>(), "Inputs");
			
			region.Context = "Exhibits";
			region.Add(ServiceLocator.Current.GetInstance<NavigationObjects>(), "Exhibits");

			region.Context = "Methods";
			region.Add(ServiceLocator.Current.GetInstance<NavigationObjects>(), "Methods");

			region.Context = "Reports";
			region.Add(ServiceLocator.Current.GetInstance<NavigationObjects>(), "Reports");

			region.Context = "Ultimates";
			region.Add(ServiceLocator.Current.GetInstance<NavigationObjects>(), "Ultimates");

		}

		private void TestIdBasedNavigation() {
			TestIdBasedNavigation(123);
			TestIdBasedNavigation(456);
		}

		private void TestIdBasedNavigation(int viewId) {
			var docManager = ServiceLocator.Current.GetInstance<IRegionManager>();
			var region = docManager.Regions["DesktopRegion"];
			// Looking up the view by name first means it is added only once, because Prism's
			// Region.Add rejects a name already in the region. For example, id 123 is stored as
			// "123" with the title "Title - 123".
			var existingView = region.GetView(viewId.ToString()) as Solrotec.LossReserving.UI.Common.IFloatingControl;
			if(existingView == null) {
				var newView = ServiceLocator.Current.GetInstance<Solrotec.LossReserving.UI.Common.IFloatingControl>(viewId.ToString());
				newView.Title = "Title - " + viewId.ToString();
				region.Add(newView, viewId.ToString());
			}
		}
	}
}
