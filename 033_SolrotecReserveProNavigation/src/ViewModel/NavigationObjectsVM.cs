/*
 * A navigation tree view model, created anew for each import. It listens to the navigation
 * service's TreeChanged event and reloads the tree, then publishes the loaded list through
 * NavObjectTree with change notification.
 */
using Belnevan.Client.Common;
using Solrotec.ReservePro.Service;
using Solrotec.ReservePro.Service.Domain;
using Solrotec.ReservePro.Service.Util;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Solrotec.ReservePro.Navigation.ViewModel
{
	[Export(typeof(ViewModelInterface.INavigationObjectsVM))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class NavigationObjectsVM : BindableBase, ViewModelInterface.INavigationObjectsVM
	{
		private readonly INavigationService _navigationService;

		public IReadOnlyList<INavigationElement> NavObjectTree {
			get { return _navObjectTree; }
			private set { _navObjectTree = value; OnPropertyChanged(() => NavObjectTree); }
		}

		[ImportingConstructor]
		public NavigationObjectsVM(INavigationService navigationService, global::Prism.Events.IEventAggregator eventAggregator) {
			_navigationService = navigationService;
			_navigationService.TreeChanged += NavigationTreeChanged;
		}

		private void NavigationTreeChanged(object sender, EventArgs e) {
			// Every tree change triggers a full reload with a null object type rather than a
			// targeted update.
			LoadNavigationTree(null);
		}

		/// <summary>
		/// Loaded results arrive here and replace the whole list through the notifying setter.
		/// </summary>
		private void LoadNavigationTreeCallBack(IReadOnlyList<INavigationElement> navObjectTree) {
			NavObjectTree = navObjectTree;
		}

		private string _navObjectType;
		private IReadOnlyList<INavigationElement> _navObjectTree;
	}
}
