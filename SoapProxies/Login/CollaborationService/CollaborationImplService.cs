namespace Login.CollaborationService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="collaborationServiceSoapBinding", Namespace="http://203.0.113.10:8080/axis/services/collaborationService")]
    public class CollaborationImplService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getAllServicesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getInfoAboutServiceOperationCompleted;
        
        private System.Threading.SendOrPostCallback createCollaborationInstanceOperationCompleted;
        
        private System.Threading.SendOrPostCallback removeCollaborationInstanceOperationCompleted;
        
        private System.Threading.SendOrPostCallback addPersonToCollabInstOperationCompleted;
        
        private System.Threading.SendOrPostCallback removePersonFromCollabInstOperationCompleted;
        
        private System.Threading.SendOrPostCallback addServiceToCollabInstOperationCompleted;
        
        private System.Threading.SendOrPostCallback removeServiceFromCollabInstOperationCompleted;
        
        private System.Threading.SendOrPostCallback addFileToCollabInstOperationCompleted;
        
        private System.Threading.SendOrPostCallback removeFileFromCollabInstOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAllCollaborationInstancesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAllPersonsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPersonsFilesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPersonsCollaborationInstancesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAllPersonsInCollabInstOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAllServicesInCollabInstOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAllFilesInCollabInstOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCollabInstNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPersonsFullNameOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public CollaborationImplService() {
            this.Url = global::Login.Properties.Settings.Default.Login_CollaborationService_CollaborationImplService;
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
        public event getAllServicesCompletedEventHandler getAllServicesCompleted;
        
        /// <remarks/>
        public event getInfoAboutServiceCompletedEventHandler getInfoAboutServiceCompleted;
        
        /// <remarks/>
        public event createCollaborationInstanceCompletedEventHandler createCollaborationInstanceCompleted;
        
        /// <remarks/>
        public event removeCollaborationInstanceCompletedEventHandler removeCollaborationInstanceCompleted;
        
        /// <remarks/>
        public event addPersonToCollabInstCompletedEventHandler addPersonToCollabInstCompleted;
        
        /// <remarks/>
        public event removePersonFromCollabInstCompletedEventHandler removePersonFromCollabInstCompleted;
        
        /// <remarks/>
        public event addServiceToCollabInstCompletedEventHandler addServiceToCollabInstCompleted;
        
        /// <remarks/>
        public event removeServiceFromCollabInstCompletedEventHandler removeServiceFromCollabInstCompleted;
        
        /// <remarks/>
        public event addFileToCollabInstCompletedEventHandler addFileToCollabInstCompleted;
        
        /// <remarks/>
        public event removeFileFromCollabInstCompletedEventHandler removeFileFromCollabInstCompleted;
        
        /// <remarks/>
        public event getAllCollaborationInstancesCompletedEventHandler getAllCollaborationInstancesCompleted;
        
        /// <remarks/>
        public event getAllPersonsCompletedEventHandler getAllPersonsCompleted;
        
        /// <remarks/>
        public event getPersonsFilesCompletedEventHandler getPersonsFilesCompleted;
        
        /// <remarks/>
        public event getPersonsCollaborationInstancesCompletedEventHandler getPersonsCollaborationInstancesCompleted;
        
        /// <remarks/>
        public event getAllPersonsInCollabInstCompletedEventHandler getAllPersonsInCollabInstCompleted;
        
        /// <remarks/>
        public event getAllServicesInCollabInstCompletedEventHandler getAllServicesInCollabInstCompleted;
        
        /// <remarks/>
        public event getAllFilesInCollabInstCompletedEventHandler getAllFilesInCollabInstCompleted;
        
        /// <remarks/>
        public event getCollabInstNameCompletedEventHandler getCollabInstNameCompleted;
        
        /// <remarks/>
        public event getPersonsFullNameCompletedEventHandler getPersonsFullNameCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getAllServicesReturn")]
        public string[] getAllServices() {
            object[] results = this.Invoke("getAllServices", new object[0]);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void getAllServicesAsync() {
            this.getAllServicesAsync(null);
        }
        
        /// <remarks/>
        public void getAllServicesAsync(object userState) {
            if ((this.getAllServicesOperationCompleted == null)) {
                this.getAllServicesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAllServicesOperationCompleted);
            }
            this.InvokeAsync("getAllServices", new object[0], this.getAllServicesOperationCompleted, userState);
        }
        
        private void OngetAllServicesOperationCompleted(object arg) {
            if ((this.getAllServicesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAllServicesCompleted(this, new getAllServicesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getInfoAboutServiceReturn")]
        public string[] getInfoAboutService(string url) {
            object[] results = this.Invoke("getInfoAboutService", new object[] {
                        url});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void getInfoAboutServiceAsync(string url) {
            this.getInfoAboutServiceAsync(url, null);
        }
        
        /// <remarks/>
        public void getInfoAboutServiceAsync(string url, object userState) {
            if ((this.getInfoAboutServiceOperationCompleted == null)) {
                this.getInfoAboutServiceOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetInfoAboutServiceOperationCompleted);
            }
            this.InvokeAsync("getInfoAboutService", new object[] {
                        url}, this.getInfoAboutServiceOperationCompleted, userState);
        }
        
        private void OngetInfoAboutServiceOperationCompleted(object arg) {
            if ((this.getInfoAboutServiceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getInfoAboutServiceCompleted(this, new getInfoAboutServiceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("createCollaborationInstanceReturn")]
        public string createCollaborationInstance(string username, string collabInstName) {
            object[] results = this.Invoke("createCollaborationInstance", new object[] {
                        username,
                        collabInstName});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void createCollaborationInstanceAsync(string username, string collabInstName) {
            this.createCollaborationInstanceAsync(username, collabInstName, null);
        }
        
        /// <remarks/>
        public void createCollaborationInstanceAsync(string username, string collabInstName, object userState) {
            if ((this.createCollaborationInstanceOperationCompleted == null)) {
                this.createCollaborationInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateCollaborationInstanceOperationCompleted);
            }
            this.InvokeAsync("createCollaborationInstance", new object[] {
                        username,
                        collabInstName}, this.createCollaborationInstanceOperationCompleted, userState);
        }
        
        private void OncreateCollaborationInstanceOperationCompleted(object arg) {
            if ((this.createCollaborationInstanceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createCollaborationInstanceCompleted(this, new createCollaborationInstanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("removeCollaborationInstanceReturn")]
        public bool removeCollaborationInstance(string collabInstId, string username) {
            object[] results = this.Invoke("removeCollaborationInstance", new object[] {
                        collabInstId,
                        username});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void removeCollaborationInstanceAsync(string collabInstId, string username) {
            this.removeCollaborationInstanceAsync(collabInstId, username, null);
        }
        
        /// <remarks/>
        public void removeCollaborationInstanceAsync(string collabInstId, string username, object userState) {
            if ((this.removeCollaborationInstanceOperationCompleted == null)) {
                this.removeCollaborationInstanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveCollaborationInstanceOperationCompleted);
            }
            this.InvokeAsync("removeCollaborationInstance", new object[] {
                        collabInstId,
                        username}, this.removeCollaborationInstanceOperationCompleted, userState);
        }
        
        private void OnremoveCollaborationInstanceOperationCompleted(object arg) {
            if ((this.removeCollaborationInstanceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.removeCollaborationInstanceCompleted(this, new removeCollaborationInstanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("addPersonToCollabInstReturn")]
        public bool addPersonToCollabInst(string collabInstId, string username) {
            object[] results = this.Invoke("addPersonToCollabInst", new object[] {
                        collabInstId,
                        username});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void addPersonToCollabInstAsync(string collabInstId, string username) {
            this.addPersonToCollabInstAsync(collabInstId, username, null);
        }
        
        /// <remarks/>
        public void addPersonToCollabInstAsync(string collabInstId, string username, object userState) {
            if ((this.addPersonToCollabInstOperationCompleted == null)) {
                this.addPersonToCollabInstOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddPersonToCollabInstOperationCompleted);
            }
            this.InvokeAsync("addPersonToCollabInst", new object[] {
                        collabInstId,
                        username}, this.addPersonToCollabInstOperationCompleted, userState);
        }
        
        private void OnaddPersonToCollabInstOperationCompleted(object arg) {
            if ((this.addPersonToCollabInstCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addPersonToCollabInstCompleted(this, new addPersonToCollabInstCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("removePersonFromCollabInstReturn")]
        public bool removePersonFromCollabInst(string collabInstId, string username) {
            object[] results = this.Invoke("removePersonFromCollabInst", new object[] {
                        collabInstId,
                        username});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void removePersonFromCollabInstAsync(string collabInstId, string username) {
            this.removePersonFromCollabInstAsync(collabInstId, username, null);
        }
        
        /// <remarks/>
        public void removePersonFromCollabInstAsync(string collabInstId, string username, object userState) {
            if ((this.removePersonFromCollabInstOperationCompleted == null)) {
                this.removePersonFromCollabInstOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremovePersonFromCollabInstOperationCompleted);
            }
            this.InvokeAsync("removePersonFromCollabInst", new object[] {
                        collabInstId,
                        username}, this.removePersonFromCollabInstOperationCompleted, userState);
        }
        
        private void OnremovePersonFromCollabInstOperationCompleted(object arg) {
            if ((this.removePersonFromCollabInstCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.removePersonFromCollabInstCompleted(this, new removePersonFromCollabInstCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("addServiceToCollabInstReturn")]
        public bool addServiceToCollabInst(string collabInstId, string descriptionUrl) {
            object[] results = this.Invoke("addServiceToCollabInst", new object[] {
                        collabInstId,
                        descriptionUrl});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void addServiceToCollabInstAsync(string collabInstId, string descriptionUrl) {
            this.addServiceToCollabInstAsync(collabInstId, descriptionUrl, null);
        }
        
        /// <remarks/>
        public void addServiceToCollabInstAsync(string collabInstId, string descriptionUrl, object userState) {
            if ((this.addServiceToCollabInstOperationCompleted == null)) {
                this.addServiceToCollabInstOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddServiceToCollabInstOperationCompleted);
            }
            this.InvokeAsync("addServiceToCollabInst", new object[] {
                        collabInstId,
                        descriptionUrl}, this.addServiceToCollabInstOperationCompleted, userState);
        }
        
        private void OnaddServiceToCollabInstOperationCompleted(object arg) {
            if ((this.addServiceToCollabInstCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addServiceToCollabInstCompleted(this, new addServiceToCollabInstCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("removeServiceFromCollabInstReturn")]
        public bool removeServiceFromCollabInst(string collabInstId, string descriptionUrl) {
            object[] results = this.Invoke("removeServiceFromCollabInst", new object[] {
                        collabInstId,
                        descriptionUrl});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void removeServiceFromCollabInstAsync(string collabInstId, string descriptionUrl) {
            this.removeServiceFromCollabInstAsync(collabInstId, descriptionUrl, null);
        }
        
        /// <remarks/>
        public void removeServiceFromCollabInstAsync(string collabInstId, string descriptionUrl, object userState) {
            if ((this.removeServiceFromCollabInstOperationCompleted == null)) {
                this.removeServiceFromCollabInstOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveServiceFromCollabInstOperationCompleted);
            }
            this.InvokeAsync("removeServiceFromCollabInst", new object[] {
                        collabInstId,
                        descriptionUrl}, this.removeServiceFromCollabInstOperationCompleted, userState);
        }
        
        private void OnremoveServiceFromCollabInstOperationCompleted(object arg) {
            if ((this.removeServiceFromCollabInstCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.removeServiceFromCollabInstCompleted(this, new removeServiceFromCollabInstCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("addFileToCollabInstReturn")]
        public bool addFileToCollabInst(string collabInstId, string username, string appName, string fileName) {
            object[] results = this.Invoke("addFileToCollabInst", new object[] {
                        collabInstId,
                        username,
                        appName,
                        fileName});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void addFileToCollabInstAsync(string collabInstId, string username, string appName, string fileName) {
            this.addFileToCollabInstAsync(collabInstId, username, appName, fileName, null);
        }
        
        /// <remarks/>
        public void addFileToCollabInstAsync(string collabInstId, string username, string appName, string fileName, object userState) {
            if ((this.addFileToCollabInstOperationCompleted == null)) {
                this.addFileToCollabInstOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddFileToCollabInstOperationCompleted);
            }
            this.InvokeAsync("addFileToCollabInst", new object[] {
                        collabInstId,
                        username,
                        appName,
                        fileName}, this.addFileToCollabInstOperationCompleted, userState);
        }
        
        private void OnaddFileToCollabInstOperationCompleted(object arg) {
            if ((this.addFileToCollabInstCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addFileToCollabInstCompleted(this, new addFileToCollabInstCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("removeFileFromCollabInstReturn")]
        public bool removeFileFromCollabInst(string collabInstId, string username, string appName, string fileName) {
            object[] results = this.Invoke("removeFileFromCollabInst", new object[] {
                        collabInstId,
                        username,
                        appName,
                        fileName});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void removeFileFromCollabInstAsync(string collabInstId, string username, string appName, string fileName) {
            this.removeFileFromCollabInstAsync(collabInstId, username, appName, fileName, null);
        }
        
        /// <remarks/>
        public void removeFileFromCollabInstAsync(string collabInstId, string username, string appName, string fileName, object userState) {
            if ((this.removeFileFromCollabInstOperationCompleted == null)) {
                this.removeFileFromCollabInstOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveFileFromCollabInstOperationCompleted);
            }
            this.InvokeAsync("removeFileFromCollabInst", new object[] {
                        collabInstId,
                        username,
                        appName,
                        fileName}, this.removeFileFromCollabInstOperationCompleted, userState);
        }
        
        private void OnremoveFileFromCollabInstOperationCompleted(object arg) {
            if ((this.removeFileFromCollabInstCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.removeFileFromCollabInstCompleted(this, new removeFileFromCollabInstCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getAllCollaborationInstancesReturn")]
        public string[] getAllCollaborationInstances() {
            object[] results = this.Invoke("getAllCollaborationInstances", new object[0]);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void getAllCollaborationInstancesAsync() {
            this.getAllCollaborationInstancesAsync(null);
        }
        
        /// <remarks/>
        public void getAllCollaborationInstancesAsync(object userState) {
            if ((this.getAllCollaborationInstancesOperationCompleted == null)) {
                this.getAllCollaborationInstancesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAllCollaborationInstancesOperationCompleted);
            }
            this.InvokeAsync("getAllCollaborationInstances", new object[0], this.getAllCollaborationInstancesOperationCompleted, userState);
        }
        
        private void OngetAllCollaborationInstancesOperationCompleted(object arg) {
            if ((this.getAllCollaborationInstancesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAllCollaborationInstancesCompleted(this, new getAllCollaborationInstancesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getAllPersonsReturn")]
        public string[] getAllPersons() {
            object[] results = this.Invoke("getAllPersons", new object[0]);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void getAllPersonsAsync() {
            this.getAllPersonsAsync(null);
        }
        
        /// <remarks/>
        public void getAllPersonsAsync(object userState) {
            if ((this.getAllPersonsOperationCompleted == null)) {
                this.getAllPersonsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAllPersonsOperationCompleted);
            }
            this.InvokeAsync("getAllPersons", new object[0], this.getAllPersonsOperationCompleted, userState);
        }
        
        private void OngetAllPersonsOperationCompleted(object arg) {
            if ((this.getAllPersonsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAllPersonsCompleted(this, new getAllPersonsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getPersonsFilesReturn")]
        public string[] getPersonsFiles(string username) {
            object[] results = this.Invoke("getPersonsFiles", new object[] {
                        username});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void getPersonsFilesAsync(string username) {
            this.getPersonsFilesAsync(username, null);
        }
        
        /// <remarks/>
        public void getPersonsFilesAsync(string username, object userState) {
            if ((this.getPersonsFilesOperationCompleted == null)) {
                this.getPersonsFilesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPersonsFilesOperationCompleted);
            }
            this.InvokeAsync("getPersonsFiles", new object[] {
                        username}, this.getPersonsFilesOperationCompleted, userState);
        }
        
        private void OngetPersonsFilesOperationCompleted(object arg) {
            if ((this.getPersonsFilesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPersonsFilesCompleted(this, new getPersonsFilesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getPersonsCollaborationInstancesReturn")]
        public string[] getPersonsCollaborationInstances(string username) {
            object[] results = this.Invoke("getPersonsCollaborationInstances", new object[] {
                        username});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void getPersonsCollaborationInstancesAsync(string username) {
            this.getPersonsCollaborationInstancesAsync(username, null);
        }
        
        /// <remarks/>
        public void getPersonsCollaborationInstancesAsync(string username, object userState) {
            if ((this.getPersonsCollaborationInstancesOperationCompleted == null)) {
                this.getPersonsCollaborationInstancesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPersonsCollaborationInstancesOperationCompleted);
            }
            this.InvokeAsync("getPersonsCollaborationInstances", new object[] {
                        username}, this.getPersonsCollaborationInstancesOperationCompleted, userState);
        }
        
        private void OngetPersonsCollaborationInstancesOperationCompleted(object arg) {
            if ((this.getPersonsCollaborationInstancesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPersonsCollaborationInstancesCompleted(this, new getPersonsCollaborationInstancesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getAllPersonsInCollabInstReturn")]
        public string[] getAllPersonsInCollabInst(string collabInstId) {
            object[] results = this.Invoke("getAllPersonsInCollabInst", new object[] {
                        collabInstId});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void getAllPersonsInCollabInstAsync(string collabInstId) {
            this.getAllPersonsInCollabInstAsync(collabInstId, null);
        }
        
        /// <remarks/>
        public void getAllPersonsInCollabInstAsync(string collabInstId, object userState) {
            if ((this.getAllPersonsInCollabInstOperationCompleted == null)) {
                this.getAllPersonsInCollabInstOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAllPersonsInCollabInstOperationCompleted);
            }
            this.InvokeAsync("getAllPersonsInCollabInst", new object[] {
                        collabInstId}, this.getAllPersonsInCollabInstOperationCompleted, userState);
        }
        
        private void OngetAllPersonsInCollabInstOperationCompleted(object arg) {
            if ((this.getAllPersonsInCollabInstCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAllPersonsInCollabInstCompleted(this, new getAllPersonsInCollabInstCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getAllServicesInCollabInstReturn")]
        public string[] getAllServicesInCollabInst(string collabInstId) {
            object[] results = this.Invoke("getAllServicesInCollabInst", new object[] {
                        collabInstId});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void getAllServicesInCollabInstAsync(string collabInstId) {
            this.getAllServicesInCollabInstAsync(collabInstId, null);
        }
        
        /// <remarks/>
        public void getAllServicesInCollabInstAsync(string collabInstId, object userState) {
            if ((this.getAllServicesInCollabInstOperationCompleted == null)) {
                this.getAllServicesInCollabInstOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAllServicesInCollabInstOperationCompleted);
            }
            this.InvokeAsync("getAllServicesInCollabInst", new object[] {
                        collabInstId}, this.getAllServicesInCollabInstOperationCompleted, userState);
        }
        
        private void OngetAllServicesInCollabInstOperationCompleted(object arg) {
            if ((this.getAllServicesInCollabInstCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAllServicesInCollabInstCompleted(this, new getAllServicesInCollabInstCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getAllFilesInCollabInstReturn")]
        public string[] getAllFilesInCollabInst(string collabInstId) {
            object[] results = this.Invoke("getAllFilesInCollabInst", new object[] {
                        collabInstId});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void getAllFilesInCollabInstAsync(string collabInstId) {
            this.getAllFilesInCollabInstAsync(collabInstId, null);
        }
        
        /// <remarks/>
        public void getAllFilesInCollabInstAsync(string collabInstId, object userState) {
            if ((this.getAllFilesInCollabInstOperationCompleted == null)) {
                this.getAllFilesInCollabInstOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAllFilesInCollabInstOperationCompleted);
            }
            this.InvokeAsync("getAllFilesInCollabInst", new object[] {
                        collabInstId}, this.getAllFilesInCollabInstOperationCompleted, userState);
        }
        
        private void OngetAllFilesInCollabInstOperationCompleted(object arg) {
            if ((this.getAllFilesInCollabInstCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAllFilesInCollabInstCompleted(this, new getAllFilesInCollabInstCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getCollabInstNameReturn")]
        public string getCollabInstName(string collabInstId) {
            object[] results = this.Invoke("getCollabInstName", new object[] {
                        collabInstId});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getCollabInstNameAsync(string collabInstId) {
            this.getCollabInstNameAsync(collabInstId, null);
        }
        
        /// <remarks/>
        public void getCollabInstNameAsync(string collabInstId, object userState) {
            if ((this.getCollabInstNameOperationCompleted == null)) {
                this.getCollabInstNameOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetCollabInstNameOperationCompleted);
            }
            this.InvokeAsync("getCollabInstName", new object[] {
                        collabInstId}, this.getCollabInstNameOperationCompleted, userState);
        }
        
        private void OngetCollabInstNameOperationCompleted(object arg) {
            if ((this.getCollabInstNameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getCollabInstNameCompleted(this, new getCollabInstNameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://203.0.113.10:8080/axis/services/collaborationService", ResponseNamespace="http://203.0.113.10:8080/axis/services/collaborationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getPersonsFullNameReturn")]
        public string getPersonsFullName(string username) {
            object[] results = this.Invoke("getPersonsFullName", new object[] {
                        username});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getPersonsFullNameAsync(string username) {
            this.getPersonsFullNameAsync(username, null);
        }
        
        /// <remarks/>
        public void getPersonsFullNameAsync(string username, object userState) {
            if ((this.getPersonsFullNameOperationCompleted == null)) {
                this.getPersonsFullNameOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPersonsFullNameOperationCompleted);
            }
            this.InvokeAsync("getPersonsFullName", new object[] {
                        username}, this.getPersonsFullNameOperationCompleted, userState);
        }
        
        private void OngetPersonsFullNameOperationCompleted(object arg) {
            if ((this.getPersonsFullNameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPersonsFullNameCompleted(this, new getPersonsFullNameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
}
