/*
 * Exposes the application version for an About view, replacing the _CALCENGINEVERSION_ token in
 * the version string with the runtime version from the service requests singleton. It is exported
 * as non-shared, so each import gets a new instance.
 */
using System.ComponentModel.Composition;
using Belnevan.Client.MIL.ServiceRequestLayer;
using Prism.Mvvm;
using Version = Belnevan.Client.Common.Version;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AboutVM : BindableBase
    {
        private string _CurrentVersion;
        public string CurrentVersion
        {
            get { return _CurrentVersion; }
            private set
            {
                _CurrentVersion = value;
                OnPropertyChanged(() => CurrentVersion);
            }
        }

        public AboutVM()
        {
            _CurrentVersion = Version.GetVersion().Replace("_CALCENGINEVERSION_", ServiceRequests.Instance.GetRuntimeVersion());
        }
    }
}
