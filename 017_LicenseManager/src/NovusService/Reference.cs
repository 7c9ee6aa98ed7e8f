namespace LicenseManager.NovusService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="NovusCertificate", Namespace="http://schemas.datacontract.org/2004/07/NovusWCFService")]
    [System.SerializableAttribute()]
    public partial class NovusCertificate : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> AuthenticationFrequencyInDaysField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> DeterministicField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> DeterministicExpDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> ForceNovusUpdateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> HayneMLEField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> HayneMLEExpDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> LastAuthenticationDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> MackField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> MackExpDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NotesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> OdpBootstrapField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> OdpBootstrapExpDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> authenticationGracePeriodField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int idField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> nextAuthenticationRequiredField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private NovusUser novusUserField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> numberOfInstallsAllowedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string serialNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<short> statusIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> terminationDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> totalNumUsersField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> trialField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> AuthenticationFrequencyInDays {
            get {
                return this.AuthenticationFrequencyInDaysField;
            }
            set {
                if ((this.AuthenticationFrequencyInDaysField.Equals(value) != true)) {
                    this.AuthenticationFrequencyInDaysField = value;
                    this.RaisePropertyChanged("AuthenticationFrequencyInDays");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> Deterministic {
            get {
                return this.DeterministicField;
            }
            set {
                if ((this.DeterministicField.Equals(value) != true)) {
                    this.DeterministicField = value;
                    this.RaisePropertyChanged("Deterministic");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> DeterministicExpDate {
            get {
                return this.DeterministicExpDateField;
            }
            set {
                if ((this.DeterministicExpDateField.Equals(value) != true)) {
                    this.DeterministicExpDateField = value;
                    this.RaisePropertyChanged("DeterministicExpDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> ForceNovusUpdate {
            get {
                return this.ForceNovusUpdateField;
            }
            set {
                if ((this.ForceNovusUpdateField.Equals(value) != true)) {
                    this.ForceNovusUpdateField = value;
                    this.RaisePropertyChanged("ForceNovusUpdate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> HayneMLE {
            get {
                return this.HayneMLEField;
            }
            set {
                if ((this.HayneMLEField.Equals(value) != true)) {
                    this.HayneMLEField = value;
                    this.RaisePropertyChanged("HayneMLE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> HayneMLEExpDate {
            get {
                return this.HayneMLEExpDateField;
            }
            set {
                if ((this.HayneMLEExpDateField.Equals(value) != true)) {
                    this.HayneMLEExpDateField = value;
                    this.RaisePropertyChanged("HayneMLEExpDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastAuthenticationDate {
            get {
                return this.LastAuthenticationDateField;
            }
            set {
                if ((this.LastAuthenticationDateField.Equals(value) != true)) {
                    this.LastAuthenticationDateField = value;
                    this.RaisePropertyChanged("LastAuthenticationDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> Mack {
            get {
                return this.MackField;
            }
            set {
                if ((this.MackField.Equals(value) != true)) {
                    this.MackField = value;
                    this.RaisePropertyChanged("Mack");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> MackExpDate {
            get {
                return this.MackExpDateField;
            }
            set {
                if ((this.MackExpDateField.Equals(value) != true)) {
                    this.MackExpDateField = value;
                    this.RaisePropertyChanged("MackExpDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Notes {
            get {
                return this.NotesField;
            }
            set {
                if ((object.ReferenceEquals(this.NotesField, value) != true)) {
                    this.NotesField = value;
                    this.RaisePropertyChanged("Notes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> OdpBootstrap {
            get {
                return this.OdpBootstrapField;
            }
            set {
                if ((this.OdpBootstrapField.Equals(value) != true)) {
                    this.OdpBootstrapField = value;
                    this.RaisePropertyChanged("OdpBootstrap");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> OdpBootstrapExpDate {
            get {
                return this.OdpBootstrapExpDateField;
            }
            set {
                if ((this.OdpBootstrapExpDateField.Equals(value) != true)) {
                    this.OdpBootstrapExpDateField = value;
                    this.RaisePropertyChanged("OdpBootstrapExpDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> authenticationGracePeriod {
            get {
                return this.authenticationGracePeriodField;
            }
            set {
                if ((this.authenticationGracePeriodField.Equals(value) != true)) {
                    this.authenticationGracePeriodField = value;
                    this.RaisePropertyChanged("authenticationGracePeriod");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int id {
            get {
                return this.idField;
            }
            set {
                if ((this.idField.Equals(value) != true)) {
                    this.idField = value;
                    this.RaisePropertyChanged("id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> nextAuthenticationRequired {
            get {
                return this.nextAuthenticationRequiredField;
            }
            set {
                if ((this.nextAuthenticationRequiredField.Equals(value) != true)) {
                    this.nextAuthenticationRequiredField = value;
                    this.RaisePropertyChanged("nextAuthenticationRequired");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public NovusUser novusUser {
            get {
                return this.novusUserField;
            }
            set {
                if ((object.ReferenceEquals(this.novusUserField, value) != true)) {
                    this.novusUserField = value;
                    this.RaisePropertyChanged("novusUser");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> numberOfInstallsAllowed {
            get {
                return this.numberOfInstallsAllowedField;
            }
            set {
                if ((this.numberOfInstallsAllowedField.Equals(value) != true)) {
                    this.numberOfInstallsAllowedField = value;
                    this.RaisePropertyChanged("numberOfInstallsAllowed");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string serialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.serialNumberField, value) != true)) {
                    this.serialNumberField = value;
                    this.RaisePropertyChanged("serialNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<short> statusId {
            get {
                return this.statusIdField;
            }
            set {
                if ((this.statusIdField.Equals(value) != true)) {
                    this.statusIdField = value;
                    this.RaisePropertyChanged("statusId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> terminationDate {
            get {
                return this.terminationDateField;
            }
            set {
                if ((this.terminationDateField.Equals(value) != true)) {
                    this.terminationDateField = value;
                    this.RaisePropertyChanged("terminationDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> totalNumUsers {
            get {
                return this.totalNumUsersField;
            }
            set {
                if ((this.totalNumUsersField.Equals(value) != true)) {
                    this.totalNumUsersField = value;
                    this.RaisePropertyChanged("totalNumUsers");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> trial {
            get {
                return this.trialField;
            }
            set {
                if ((this.trialField.Equals(value) != true)) {
                    this.trialField = value;
                    this.RaisePropertyChanged("trial");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="NovusUser", Namespace="http://schemas.datacontract.org/2004/07/NovusWCFService")]
    [System.SerializableAttribute()]
    public partial class NovusUser : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RVMSiteNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string userEmailField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string userNameField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompanyName {
            get {
                return this.CompanyNameField;
            }
            set {
                if ((object.ReferenceEquals(this.CompanyNameField, value) != true)) {
                    this.CompanyNameField = value;
                    this.RaisePropertyChanged("CompanyName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RVMSiteName {
            get {
                return this.RVMSiteNameField;
            }
            set {
                if ((object.ReferenceEquals(this.RVMSiteNameField, value) != true)) {
                    this.RVMSiteNameField = value;
                    this.RaisePropertyChanged("RVMSiteName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string userEmail {
            get {
                return this.userEmailField;
            }
            set {
                if ((object.ReferenceEquals(this.userEmailField, value) != true)) {
                    this.userEmailField = value;
                    this.RaisePropertyChanged("userEmail");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string userName {
            get {
                return this.userNameField;
            }
            set {
                if ((object.ReferenceEquals(this.userNameField, value) != true)) {
                    this.userNameField = value;
                    this.RaisePropertyChanged("userName");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace LicenseManager.NovusService {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="NovusService.INovusService")]
    public interface INovusService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INovusService/loadDataByUserEmail", ReplyAction="http://tempuri.org/INovusService/loadDataByUserEmailResponse")]
        LicenseManager.NovusService.NovusCertificate loadDataByUserEmail(string authHdr, string email);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/INovusService/loadDataByUserEmail", ReplyAction="http://tempuri.org/INovusService/loadDataByUserEmailResponse")]
        System.IAsyncResult BeginloadDataByUserEmail(string authHdr, string email, System.AsyncCallback callback, object asyncState);
        
        LicenseManager.NovusService.NovusCertificate EndloadDataByUserEmail(System.IAsyncResult result);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class loadDataByUserEmailCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public loadDataByUserEmailCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public LicenseManager.NovusService.NovusCertificate Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((LicenseManager.NovusService.NovusCertificate)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class NovusServiceClient : System.ServiceModel.ClientBase<LicenseManager.NovusService.INovusService>, LicenseManager.NovusService.INovusService {
        
        private BeginOperationDelegate onBeginloadDataByUserEmailDelegate;
        
        private EndOperationDelegate onEndloadDataByUserEmailDelegate;
        
        private System.Threading.SendOrPostCallback onloadDataByUserEmailCompletedDelegate;
        
        public NovusServiceClient() {
        }
        
        public NovusServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public NovusServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NovusServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NovusServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<loadDataByUserEmailCompletedEventArgs> loadDataByUserEmailCompleted;
        
        public LicenseManager.NovusService.NovusCertificate loadDataByUserEmail(string authHdr, string email) {
            return base.Channel.loadDataByUserEmail(authHdr, email);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginloadDataByUserEmail(string authHdr, string email, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginloadDataByUserEmail(authHdr, email, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public LicenseManager.NovusService.NovusCertificate EndloadDataByUserEmail(System.IAsyncResult result) {
            return base.Channel.EndloadDataByUserEmail(result);
        }
        
        private System.IAsyncResult OnBeginloadDataByUserEmail(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string authHdr = ((string)(inValues[0]));
            string email = ((string)(inValues[1]));
            return this.BeginloadDataByUserEmail(authHdr, email, callback, asyncState);
        }
        
        private object[] OnEndloadDataByUserEmail(System.IAsyncResult result) {
            LicenseManager.NovusService.NovusCertificate retVal = this.EndloadDataByUserEmail(result);
            return new object[] {
                    retVal};
        }
        
        private void OnloadDataByUserEmailCompleted(object state) {
            if ((this.loadDataByUserEmailCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.loadDataByUserEmailCompleted(this, new loadDataByUserEmailCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void loadDataByUserEmailAsync(string authHdr, string email) {
            this.loadDataByUserEmailAsync(authHdr, email, null);
        }
        
        public void loadDataByUserEmailAsync(string authHdr, string email, object userState) {
            if ((this.onBeginloadDataByUserEmailDelegate == null)) {
                this.onBeginloadDataByUserEmailDelegate = new BeginOperationDelegate(this.OnBeginloadDataByUserEmail);
            }
            if ((this.onEndloadDataByUserEmailDelegate == null)) {
                this.onEndloadDataByUserEmailDelegate = new EndOperationDelegate(this.OnEndloadDataByUserEmail);
            }
            if ((this.onloadDataByUserEmailCompletedDelegate == null)) {
                this.onloadDataByUserEmailCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnloadDataByUserEmailCompleted);
            }
            base.InvokeAsync(this.onBeginloadDataByUserEmailDelegate, new object[] {
                        authHdr,
                        email}, this.onEndloadDataByUserEmailDelegate, this.onloadDataByUserEmailCompletedDelegate, userState);
        }
    }
}
