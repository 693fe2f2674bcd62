namespace Jallevo.ZenlaNia.SoftwareUpdates.uk.co.jallevo.softwareupdates {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ProductReleaseDetailsSoap", Namespace="http://jallevo.co.uk/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Product))]
    public class ProductReleaseDetails : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetFileHashOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetFileSizeOperationCompleted;
        
        private System.Threading.SendOrPostCallback HandshakeOperationCompleted;
        
        private System.Threading.SendOrPostCallback DownloadInstallerOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetReleaseDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTokenOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public ProductReleaseDetails() {
            this.Url = global::Jallevo.ZenlaNia.SoftwareUpdates.Properties.Settings.Default.Jallevo_ZenlaNia_SoftwareUpdates_uk_co_jallevo_softwareupdates_SwitchBoard;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event GetFileHashCompletedEventHandler GetFileHashCompleted;
        
        /// <remarks/>
        public event GetFileSizeCompletedEventHandler GetFileSizeCompleted;
        
        /// <remarks/>
        public event HandshakeCompletedEventHandler HandshakeCompleted;
        
        /// <remarks/>
        public event DownloadInstallerCompletedEventHandler DownloadInstallerCompleted;
        
        /// <remarks/>
        public event GetReleaseDetailsCompletedEventHandler GetReleaseDetailsCompleted;
        
        /// <remarks/>
        public event GetTokenCompletedEventHandler GetTokenCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://jallevo.co.uk/GetFileHash", RequestNamespace="http://jallevo.co.uk/", ResponseNamespace="http://jallevo.co.uk/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetFileHash(int productId, string key, string servicename, int accno) {
            object[] results = this.Invoke("GetFileHash", new object[] {
                        productId,
                        key,
                        servicename,
                        accno});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetFileHashAsync(int productId, string key, string servicename, int accno) {
            this.GetFileHashAsync(productId, key, servicename, accno, null);
        }
        
        /// <remarks/>
        public void GetFileHashAsync(int productId, string key, string servicename, int accno, object userState) {
            if ((this.GetFileHashOperationCompleted == null)) {
                this.GetFileHashOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFileHashOperationCompleted);
            }
            this.InvokeAsync("GetFileHash", new object[] {
                        productId,
                        key,
                        servicename,
                        accno}, this.GetFileHashOperationCompleted, userState);
        }
        
        private void OnGetFileHashOperationCompleted(object arg) {
            if ((this.GetFileHashCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetFileHashCompleted(this, new GetFileHashCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://jallevo.co.uk/GetFileSize", RequestNamespace="http://jallevo.co.uk/", ResponseNamespace="http://jallevo.co.uk/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public long GetFileSize(int productId, string key, string servicename, int accno) {
            object[] results = this.Invoke("GetFileSize", new object[] {
                        productId,
                        key,
                        servicename,
                        accno});
            return ((long)(results[0]));
        }
        
        /// <remarks/>
        public void GetFileSizeAsync(int productId, string key, string servicename, int accno) {
            this.GetFileSizeAsync(productId, key, servicename, accno, null);
        }
        
        /// <remarks/>
        public void GetFileSizeAsync(int productId, string key, string servicename, int accno, object userState) {
            if ((this.GetFileSizeOperationCompleted == null)) {
                this.GetFileSizeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFileSizeOperationCompleted);
            }
            this.InvokeAsync("GetFileSize", new object[] {
                        productId,
                        key,
                        servicename,
                        accno}, this.GetFileSizeOperationCompleted, userState);
        }
        
        private void OnGetFileSizeOperationCompleted(object arg) {
            if ((this.GetFileSizeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetFileSizeCompleted(this, new GetFileSizeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://jallevo.co.uk/Handshake", RequestNamespace="http://jallevo.co.uk/", ResponseNamespace="http://jallevo.co.uk/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Handshake(int productId, string key, string servicename, int accno) {
            object[] results = this.Invoke("Handshake", new object[] {
                        productId,
                        key,
                        servicename,
                        accno});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void HandshakeAsync(int productId, string key, string servicename, int accno) {
            this.HandshakeAsync(productId, key, servicename, accno, null);
        }
        
        /// <remarks/>
        public void HandshakeAsync(int productId, string key, string servicename, int accno, object userState) {
            if ((this.HandshakeOperationCompleted == null)) {
                this.HandshakeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnHandshakeOperationCompleted);
            }
            this.InvokeAsync("Handshake", new object[] {
                        productId,
                        key,
                        servicename,
                        accno}, this.HandshakeOperationCompleted, userState);
        }
        
        private void OnHandshakeOperationCompleted(object arg) {
            if ((this.HandshakeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.HandshakeCompleted(this, new HandshakeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://jallevo.co.uk/DownloadInstaller", RequestNamespace="http://jallevo.co.uk/", ResponseNamespace="http://jallevo.co.uk/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] DownloadInstaller(int productId, string key, string servicename, int accno, long nOffset, int bufferSize) {
            object[] results = this.Invoke("DownloadInstaller", new object[] {
                        productId,
                        key,
                        servicename,
                        accno,
                        nOffset,
                        bufferSize});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public void DownloadInstallerAsync(int productId, string key, string servicename, int accno, long nOffset, int bufferSize) {
            this.DownloadInstallerAsync(productId, key, servicename, accno, nOffset, bufferSize, null);
        }
        
        /// <remarks/>
        public void DownloadInstallerAsync(int productId, string key, string servicename, int accno, long nOffset, int bufferSize, object userState) {
            if ((this.DownloadInstallerOperationCompleted == null)) {
                this.DownloadInstallerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDownloadInstallerOperationCompleted);
            }
            this.InvokeAsync("DownloadInstaller", new object[] {
                        productId,
                        key,
                        servicename,
                        accno,
                        nOffset,
                        bufferSize}, this.DownloadInstallerOperationCompleted, userState);
        }
        
        private void OnDownloadInstallerOperationCompleted(object arg) {
            if ((this.DownloadInstallerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DownloadInstallerCompleted(this, new DownloadInstallerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://jallevo.co.uk/GetReleaseDetails", RequestNamespace="http://jallevo.co.uk/", ResponseNamespace="http://jallevo.co.uk/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReleaseDetails GetReleaseDetails(int productId, string key, string servicename, int accno) {
            object[] results = this.Invoke("GetReleaseDetails", new object[] {
                        productId,
                        key,
                        servicename,
                        accno});
            return ((ReleaseDetails)(results[0]));
        }
        
        /// <remarks/>
        public void GetReleaseDetailsAsync(int productId, string key, string servicename, int accno) {
            this.GetReleaseDetailsAsync(productId, key, servicename, accno, null);
        }
        
        /// <remarks/>
        public void GetReleaseDetailsAsync(int productId, string key, string servicename, int accno, object userState) {
            if ((this.GetReleaseDetailsOperationCompleted == null)) {
                this.GetReleaseDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetReleaseDetailsOperationCompleted);
            }
            this.InvokeAsync("GetReleaseDetails", new object[] {
                        productId,
                        key,
                        servicename,
                        accno}, this.GetReleaseDetailsOperationCompleted, userState);
        }
        
        private void OnGetReleaseDetailsOperationCompleted(object arg) {
            if ((this.GetReleaseDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetReleaseDetailsCompleted(this, new GetReleaseDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://jallevo.co.uk/GetToken", RequestNamespace="http://jallevo.co.uk/", ResponseNamespace="http://jallevo.co.uk/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetToken() {
            object[] results = this.Invoke("GetToken", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetTokenAsync() {
            this.GetTokenAsync(null);
        }
        
        /// <remarks/>
        public void GetTokenAsync(object userState) {
            if ((this.GetTokenOperationCompleted == null)) {
                this.GetTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetTokenOperationCompleted);
            }
            this.InvokeAsync("GetToken", new object[0], this.GetTokenOperationCompleted, userState);
        }
        
        private void OnGetTokenOperationCompleted(object arg) {
            if ((this.GetTokenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetTokenCompleted(this, new GetTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://jallevo.co.uk/")]
    public partial class ReleaseDetails : Product {
        
        /// <remarks/>
        public string Version { get; set; }
        
        /// <remarks/>
        public System.DateTime ReleaseDate { get; set; }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void GetFileHashCompletedEventHandler(object sender, GetFileHashCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetFileHashCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetFileHashCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void GetFileSizeCompletedEventHandler(object sender, GetFileSizeCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetFileSizeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetFileSizeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public long Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((long)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void HandshakeCompletedEventHandler(object sender, HandshakeCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class HandshakeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal HandshakeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void DownloadInstallerCompletedEventHandler(object sender, DownloadInstallerCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DownloadInstallerCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DownloadInstallerCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public byte[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void GetReleaseDetailsCompletedEventHandler(object sender, GetReleaseDetailsCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetReleaseDetailsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetReleaseDetailsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public ReleaseDetails Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ReleaseDetails)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void GetTokenCompletedEventHandler(object sender, GetTokenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetTokenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetTokenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}
