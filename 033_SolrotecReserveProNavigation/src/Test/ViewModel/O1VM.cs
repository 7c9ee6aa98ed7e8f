/*
 * A shared MEF view model. On construction it asks the domain service for the menu list
 * asynchronously, and it publishes the result through MenuList when the callback arrives.
 */
using Solrotec.ReservePro.Navigation.Test.ViewModelInterface;
using Solrotec.ReservePro.Service;
using Solrotec.ReservePro.Service.Domain;
using Solrotec.ReservePro.Service.Util;
using Prism.Mvvm;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Solrotec.ReservePro.Navigation.Test.ViewModel
{
	[Export(typeof(IO1VM))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class O1VM : BindableBase, IO1VM
	{
		private IList<Level1_MenuItem> _MenuList;

		[ImportingConstructor]
		public O1VM(IDomainService domainService) {
			UiAsynchUtil.GetFuncAsync<IList<Level1_MenuItem>>(domainService.GetMenuList, LoadMenuListCallback);
		}

		/// <summary>
		/// MenuList stays null until the callback runs. The setter raises PropertyChanged so that
		/// bound views refresh at that point.
		/// </summary>
		public IList<Level1_MenuItem> MenuList { get { return _MenuList; } 
			private set { _MenuList = value; OnPropertyChanged(() => MenuList); } }

		private void LoadMenuListCallback(IList<Level1_MenuItem> menuList) {
			MenuList = menuList;
		}
	}
}
