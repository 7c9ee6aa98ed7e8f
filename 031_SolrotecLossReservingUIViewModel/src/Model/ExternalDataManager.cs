/*
 * Tracks the external data sources on one data server, which one is selected, and the as-of dates
 * of that source's data sets, all for binding in a view. The server id is DataServerId, or the
 * license service's "DataServer" value when DataServerId is blank. Changing the server clears
 * IsConnected and reloads. A load fetches the source list, replaces DataSources, selects the
 * requested or first source, and that selection fills dataSets, which AsOfDates exposes. A
 * credentials failure stores a channel so that SetCredentials can retry the load, and other
 * failures end up in Error.
 */
using System;
using Prism.Mvvm;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Data;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.UI.Common;
using System.Diagnostics;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    [Export(typeof(ExternalDataManager))]
    public class ExternalDataManager : BindableBase
    {
        private string error;
        private readonly ObservableCollection<DataSourceRef> dataSources = new ObservableCollection<DataSourceRef>();
        private readonly ILicenseService licenseServer;
        private DataSourceRef _selected;
        private Prirebex.Model.Interface.PriorRowAlgorithm _priorRow;
        private bool isConnected;
        private string dataServerId = string.Empty;
        /// <summary>
        /// Set only when a load fails with CredentialsRequiredException; SetCredentials does
        /// nothing until then.
        /// </summary>
        private ICredentialsSink channel;
        private readonly ObservableCollection<DataSetInfo> dataSets; 
        private bool _isBusy;

        [ImportingConstructor]
        public ExternalDataManager(IServiceSelector<IStatDataSourceManager> dataSourceSelector, ILicenseService licenseServer)
        {
            dataSets = new ObservableCollection<DataSetInfo>();
            // AsOfDates is the default view over dataSets, so the view's current item is what
            // SelectedAsOfDate and SelectedDataSet report.
            AsOfDates = CollectionViewSource.GetDefaultView(dataSets);
            DataSourceSelector = dataSourceSelector;
            this.licenseServer = licenseServer;
        }

        public async Task Initialize()
        {
            // Runs one fetch against the current server without filling DataSources or setting
            // IsConnected; any exception reaches the caller.
            await FetchDataSources(CreateStatDataSource());
        }

        public async Task Refresh()
        {
            await LoadDataSources();
        }

        public Prirebex.Model.Interface.PriorRowAlgorithm PriorRow
        {
            get { return _priorRow; }
            set { SetProperty(ref _priorRow, value); }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (value.Equals(_isBusy)) return;
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public bool IsConnected
        {
            get { return isConnected; }
            private set
            {
                if (value == isConnected) return;
                isConnected = value;
                OnPropertyChanged(nameof(IsConnected));
            }
        }

        public string URL { get { return licenseServer.GetValue("DataServer"); } }

        public string DataServerId
        {
            get { return dataServerId; }
            set { UpdateDataServerId(value); }
        }

        /// <summary>
        /// A non-null requestedDsRef skips the same-server check, so Select always reloads even
        /// when the server is unchanged.
        /// </summary>
        private async Task<bool> UpdateDataServerId(string newServer, string requestedDsRef = null, DateTime? requestedDate = null)
        {
            if (newServer == null)
                newServer = string.Empty;
            if (requestedDsRef == null)
            {
                if (newServer.Length == 0 ? string.IsNullOrWhiteSpace(dataServerId) : CurrentServerId?.StartsWith(newServer, StringComparison.OrdinalIgnoreCase) == true)
                    return false; //avoid reload if updated with same server
            }

            dataServerId = newServer;
            IsConnected = false; //changing this property signals a change in server - reload.
            OnPropertyChanged(nameof(DataServerId));
            await LoadDataSources(requestedDsRef, requestedDate);
            return true;
        }

        private async Task LoadDataSources(string requestedDsRef = null, DateTime? requestedDate = null)
        {
            try
            {
                // Failures are absorbed here, so callers such as Refresh and Select never see
                // them; only SetCredentials calls InternalLoad directly.
                await InternalLoad(requestedDsRef, requestedDate);
            }
            catch (CredentialsRequiredException error)
            {
                this.channel = error.Channel;
            }
            catch (Exception ex)
            {
                ErrorHandler.Log(ex.ToString(), "LoadDataSources");
                Error = ex.Message;
            }
        }

        private bool SameServer(string s1, string s2)
        {
            return s1.StartsWith(s2, StringComparison.OrdinalIgnoreCase)
                || s2.StartsWith(s1, StringComparison.OrdinalIgnoreCase);
        }

        private async Task InternalLoad(string requestedDsRef = null, DateTime? requestedDate = null)
        {
            // Without the license the method returns early, IsConnected stays false, and Current
            // keeps throwing.
            if (!licenseServer.IsLicensed("DataImport"))
            {
                return;
            }
            var ds = CreateStatDataSource();
            var dataSources = await FetchDataSources(ds);
            // Results are dropped only when already connected and the current id and the id of the
            // source used for this fetch share no prefix either way.
            if (CurrentServerId != null && IsConnected && !SameServer(CurrentServerId, ds.Id))
            {
                return; //if user message is shown, while showing can actually select another server
            }

            // Clear-then-add keeps the same collection instance that views are bound to.
            this.dataSources.Clear();
            foreach (var item in dataSources)
                this.dataSources.Add(item);

            if (requestedDsRef != null)
                await UpdateDataSourceSelection(requestedDsRef, requestedDate);
            else
                await DataSourceUpdated(this.dataSources.FirstOrDefault(), requestedDate);

            // IsConnected becomes true only after the list and selection are in place, which is
            // what lets Current stop throwing.
            IsConnected = true;
            OnPropertyChanged(nameof(DataSources));
            OnPropertyChanged(nameof(Selected));
        }

        private static async Task<System.Collections.Generic.IEnumerable<DataSourceRef>> FetchDataSources(IStatDataSource ds)
        {
            try
            {
                // A CredentialsRequiredException is rethrown untouched. Any other exception
                // triggers exactly one more attempt, and a second failure propagates.
                return await ds.FetchDataSourcesAsync();
            }            
            catch (CredentialsRequiredException)
            {
                throw;
            }
            catch
            {
                return await ds.FetchDataSourcesAsync(); 
            }
        }

        public string Error
        {
            get { return error; }
            set
            {
                if (value == error)
                    return;
                error = value;
                OnPropertyChanged(nameof(Error));
            }
        }

        public IStatDataSource Current
        {
            get
            {
                // Each read builds a fresh source object from the selector for the current server
                // id.
                if (!IsConnected)
                    throw new InvalidOperationException("Not connected to server");
                return CreateStatDataSource();
            }
        }

        private IStatDataSource CreateStatDataSource()
        {
            return DataSourceSelector.Selected.Get(CurrentServerId);
        }

        private string CurrentServerId
        {
            get
            {
                // An explicit, non-blank DataServerId takes priority over the licensed URL.
                if (!string.IsNullOrWhiteSpace(DataServerId))
                    return DataServerId;
                else
                    return URL;
            }
        }

        public IServiceSelector<IStatDataSourceManager> DataSourceSelector { get; private set; }

        public ObservableCollection<DataSourceRef> DataSources { get { return dataSources; } }

        public DataSourceRef Selected { get { return _selected; } set { DataSourceUpdated(value); } }

        private async Task DataSourceUpdated(DataSourceRef newValue, DateTime? requestedDate = null)
        {
            // A new source reloads the date list, which may apply requestedDate. The same source
            // only re-applies requestedDate, so a null date leaves the current as-of date alone.
            if (!Equals(newValue, _selected))
            {
                _selected = newValue;
                OnPropertyChanged(() => Selected);
                await LoadAsOfDates(requestedDate);
            }
            else if (requestedDate != null)
                SelectedAsOfDate = requestedDate;
        }

        /// <summary>
        /// Loads dataset setting current to date matching ref.
        /// </summary>
        /// <param name="dsRef"></param>
        /// <param name="requestedDate"></param>
        /// <returns></returns>
        private async Task<bool> UpdateDataSourceSelection(string dsRef, DateTime? requestedDate = null)
        {
            // The match ignores case. If no source in DataSources matches dsRef, null is passed
            // on, which clears the selection and empties the date list.
            if (Selected != null && string.Equals(Selected.Ref, dsRef, StringComparison.OrdinalIgnoreCase))
            {
                if (requestedDate != null)
                    SelectedAsOfDate = requestedDate;
                return false;
            }
            await DataSourceUpdated(dataSources.FirstOrDefault(ds => string.Equals(ds.Ref, dsRef, StringComparison.OrdinalIgnoreCase)),
                                   requestedDate);
            return true;
        }

        private async Task LoadAsOfDates(DateTime? requestedDate = null)
        {
            // The list is cleared before the await and again after it.
            dataSets.Clear();
            if (Selected != null)
            {
                var dataSetInfos = await CreateStatDataSource().FetchDataSets(Selected.Ref);
                dataSets.Clear();
                // The list is ordered newest first and keeps the first entry for each AsOf value.
                // With no current and no requested date, the first, and therefore newest, entry
                // becomes current.
                foreach (var c in dataSetInfos.OrderByDescending(d => d.AsOf))
                {
                    if (!dataSets.Select(ds => ds.AsOf).Contains(c.AsOf))
                        dataSets.Add(c);

                    if (SelectedAsOfDate==null && requestedDate == null)
                        SelectedAsOfDate = c.AsOf;
                }
                // The requested date is applied once the list is complete; if it is absent, the
                // current item becomes null.
                if (requestedDate != null)
                    SelectedAsOfDate = requestedDate;
            }
        }
        public ICollectionView AsOfDates { get; private set; }
        public DateTime? SelectedAsOfDate
        {
            get
            {
                DataSetInfo ds = AsOfDates.CurrentItem as DataSetInfo;
                return ds?.AsOf;
            }
            set
            {
                DataSetInfo ds = null;
                if (value != null)
                    ds = AsOfDates.OfType<DataSetInfo>().FirstOrDefault(i => i.AsOf.Equals(value.Value.Date));
                // PropertyChanged is raised only when the current item actually moves.
                if (AsOfDates.CurrentItem != ds)
                {
                    AsOfDates.MoveCurrentTo(ds);
                    OnPropertyChanged(() => SelectedAsOfDate);
                }
            }
        }

        public DataSetInfo SelectedDataSet { get { return AsOfDates.CurrentItem as DataSetInfo; } }

        public void OpenManagementConsole()
        {
            try
            {
                var uri = Current?.Portal;
                // Only http or https addresses with a host are opened. The exception thrown by
                // Current when not connected is caught and logged here.
                if (uri != null && !string.IsNullOrWhiteSpace(uri.Host) && uri.Scheme.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    Process.Start(uri.ToString());
            }
            catch (Exception e)
            {
                ErrorHandler.Log(e.ToString(), "OpenManagementConsole");
            }
        }

        public async Task Select(string sourceDataServer, string dataSourceRef, DateTime valuationDate)
        {
            await UpdateDataServerId(sourceDataServer, dataSourceRef, valuationDate);
        }

        public async Task SetCredentials(string username, string password)
        {
            if (channel != null)
            {
                channel.SetCredentials(username, password);
                // InternalLoad is called directly, so a failure here reaches the caller instead of
                // Error, and a new credentials failure does not replace channel.
                await InternalLoad();
            }
        }
    }
}
