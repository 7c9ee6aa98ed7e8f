/*
 * Bindable holder for login details: account name, password, server and web site. Each setter
 * stores the value and raises PropertyChanged so that bound views update.
 */
using Prism.Mvvm;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.Infrastructure;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public class ServerLoginVM : BindableBase
	{
		public string AccountName
		{
			get { return _AccountName; }
			// The expression overload takes the property name from the lambda, so it stays correct
			// if the property is renamed.
			set { _AccountName = value; OnPropertyChanged(() => AccountName); }
		}
		private string _AccountName;

		public string Password
		{
			get { return _Password; }
			set { _Password = value; OnPropertyChanged(() => Password); }
		}
		private string _Password;

		public string Server
		{
			get { return _Server; }
			set { _Server = value; OnPropertyChanged(() => Server); }
		}
		private string _Server;

		public string WebSite
		{
			get { return _WebSite; }
			set { _WebSite = value; OnPropertyChanged(() => WebSite); }
		}
		private string _WebSite;

	}
}
