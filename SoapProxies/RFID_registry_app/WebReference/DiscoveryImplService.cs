/*
 * Wraps a remote discovery service as SOAP calls: a caller creates the proxy, may change Url, then
 * calls either registerService overload or getService, blocking or through a Begin/End pair.
 * Synchronous and Begin methods put their arguments into an object array in parameter order and
 * pass it, with an operation name, to the SoapHttpClientProtocol base. Blocking and End methods
 * cast the first element of the returned array to the declared result type.
 */
namespace RFID_registry_app.WebReference {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="discoveryServiceSoapBinding", Namespace="http://203.0.113.10:8080/axis/services/discoveryService")]
    public class DiscoveryImplService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public DiscoveryImplService() {
            // Default endpoint for every call; assign Url before calling to reach a different
            // host.
            this.Url = "http://203.0.113.10:8080/axis/services/discoveryService";
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://osgi.registry.example", ResponseNamespace="http://203.0.113.10:8080/axis/services/discoveryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("registerServiceReturn")]
        public bool registerService(string tagId, string name, string type, string protocol, string descriptionUrl, string serviceUrl) {
            // The base class reads the parameter list of the method named here, so the values must
            // stay in the same order as this method's parameters.
            object[] results = this.Invoke("registerService", new object[] {
                        tagId,
                        name,
                        type,
                        protocol,
                        descriptionUrl,
                        serviceUrl});
            // The result is the element named registerServiceReturn; the cast throws if that value
            // is not a bool.
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginregisterService(string tagId, string name, string type, string protocol, string descriptionUrl, string serviceUrl, System.AsyncCallback callback, object asyncState) {
            // Returns at once; the callback runs when the reply arrives, and the IAsyncResult must
            // then go to EndregisterService to get the result.
            return this.BeginInvoke("registerService", new object[] {
                        tagId,
                        name,
                        type,
                        protocol,
                        descriptionUrl,
                        serviceUrl}, callback, asyncState);
        }
        
        public bool EndregisterService(System.IAsyncResult asyncResult) {
            // Waits if the call has not finished yet, and raises any SOAP fault from the service
            // here rather than in the Begin call.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// MessageName gives this overload its own name, so the base class can tell it apart from
        /// the six-argument overload.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(MessageName="registerService1")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://osgi.registry.example", ResponseNamespace="http://203.0.113.10:8080/axis/services/discoveryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("registerServiceReturn")]
        public bool registerService(string tagId, string url) {
            // The name passed here must be the MessageName above, not the shared method name.
            object[] results = this.Invoke("registerService1", new object[] {
                        tagId,
                        url});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Named after the message name, so this pair matches the two-argument overload.
        /// </summary>
        public System.IAsyncResult BeginregisterService1(string tagId, string url, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("registerService1", new object[] {
                        tagId,
                        url}, callback, asyncState);
        }
        
        public bool EndregisterService1(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://osgi.registry.example", ResponseNamespace="http://203.0.113.10:8080/axis/services/discoveryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getServiceReturn")]
        public string getService(string searchString) {
            // The search string is sent as the only argument, and the reply comes back as one
            // string.
            object[] results = this.Invoke("getService", new object[] {
                        searchString});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegingetService(string searchString, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getService", new object[] {
                        searchString}, callback, asyncState);
        }
        
        public string EndgetService(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}
