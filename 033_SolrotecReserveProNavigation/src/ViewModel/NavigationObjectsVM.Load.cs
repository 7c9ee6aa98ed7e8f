using Solrotec.ReservePro.Service.Util;

namespace Solrotec.ReservePro.Navigation.ViewModel
{
	public partial class NavigationObjectsVM
	{
		/// <summary>
		/// Loads the tree of the given type (Data, Exhibits, Methods, Reports, ...) off the UI
		/// thread and sets NavObjectTree on the caller's dispatcher. Null (a TreeChanged reload)
		/// loads the type loaded last.
		/// </summary>
		public void LoadNavigationTree(string navObjectType) {
			if (navObjectType != null)
				_navObjectType = navObjectType;
			var type = _navObjectType;
			UiAsynchUtil.GetFuncAsync(() => _navigationService.GetNavigationTree(type), LoadNavigationTreeCallBack);
		}
	}
}
