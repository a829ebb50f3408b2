/*
 * A SOAP client proxy for a remote discovery service that registers, looks up and removes service
 * entries. Each operation has a blocking method that calls Invoke and casts the first element of
 * the result array. It also has a Begin/End pair that starts the same call through BeginInvoke and
 * finishes it through EndInvoke. The three registerService overloads are sent under the distinct
 * message names registerService, registerService1 and registerService2, because each SOAP
 * operation needs its own name while the C# methods can share one.
 */
namespace PowerPointCtrl.WebReference {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "discoveryServiceSoapBinding", Namespace = "http://203.0.113.10:8080/axis/services/discoveryService")]
    public class DiscoveryImplService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <summary>
        /// The constructor fixes the endpoint in Url; callers can assign a different Url on the
        /// instance before any call to reach another host.
        /// </summary>
        public DiscoveryImplService() {
            this.Url = "http://203.0.113.10:8080/axis/services/discoveryService";
        }

        /// <summary>
        /// This is an RPC-style call with an empty SOAPAction. The request is wrapped in the given
        /// request namespace, and the return value is read from the element named in the return
        /// attribute.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://osgi.example", ResponseNamespace = "http://203.0.113.10:8080/axis/services/discoveryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("registerServiceReturn")]
        public bool registerService(string url) {
            // Invoke matches the name to this method's message name and sends the array items as
            // parameters by position, so the array order must follow the parameter list.
            object[] results = this.Invoke("registerService", new object[] {
                        url});
            // The deserialized return value is always at index 0; a SOAP fault surfaces as an
            // exception from Invoke before this cast runs.
            return ((bool)(results[0]));
        }

        /// <summary>
        /// This returns at once without waiting for the response; the IAsyncResult, which the
        /// callback also receives, must be passed to EndregisterService to get the result.
        /// </summary>
        public System.IAsyncResult BeginregisterService(string url, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("registerService", new object[] {
                        url}, callback, asyncState);
        }

        public bool EndregisterService(System.IAsyncResult asyncResult) {
            // EndInvoke waits until the call completes and rethrows any fault or transport error
            // raised during it.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://osgi.example", ResponseNamespace = "http://203.0.113.10:8080/axis/services/discoveryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("registerServiceReturn")]
        [System.Web.Services.WebMethodAttribute(MessageName = "registerService1")]
        public bool registerService(string tagId, string url) {
            // The name must equal the MessageName above; passing "registerService" here would
            // resolve to the one-parameter operation instead.
            object[] results = this.Invoke("registerService1", new object[] {
                        tagId,
                        url});
            return ((bool)(results[0]));
        }

        /// <summary>
        /// The suffix 1 on this pair mirrors MessageName registerService1, which keeps the async
        /// methods distinct from the other overloads.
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

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://osgi.example", ResponseNamespace = "http://203.0.113.10:8080/axis/services/discoveryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("registerServiceReturn")]
        [System.Web.Services.WebMethodAttribute(MessageName = "registerService2")]
        public bool registerService(string tagId, string uuId, string name, string type, string protocol, string descriptionUrl, string serviceUrl) {
            // The seven values go out in declaration order. Swapping, for example, descriptionUrl
            // and serviceUrl in this array would send each value under the other's parameter name.
            object[] results = this.Invoke("registerService2", new object[] {
                        tagId,
                        uuId,
                        name,
                        type,
                        protocol,
                        descriptionUrl,
                        serviceUrl});
            return ((bool)(results[0]));
        }

        public System.IAsyncResult BeginregisterService2(string tagId, string uuId, string name, string type, string protocol, string descriptionUrl, string serviceUrl, System.AsyncCallback callback, object asyncState) {
            // This uses the same seven-item order as the blocking call, with callback and
            // asyncState passed separately rather than as SOAP parameters.
            return this.BeginInvoke("registerService2", new object[] {
                        tagId,
                        uuId,
                        name,
                        type,
                        protocol,
                        descriptionUrl,
                        serviceUrl}, callback, asyncState);
        }

        public bool EndregisterService2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://osgi.example", ResponseNamespace = "http://203.0.113.10:8080/axis/services/discoveryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getServiceReturn")]
        public string getService(string searchString) {
            object[] results = this.Invoke("getService", new object[] {
                        searchString});
            // The lookup result comes back as a single string, cast directly with no parsing here.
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

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://osgi.example", ResponseNamespace = "http://203.0.113.10:8080/axis/services/discoveryService")]
        [return: System.Xml.Serialization.SoapElementAttribute("removeServiceReturn")]
        public bool removeService(string removeString) {
            // The single removeString parameter is sent as-is, and the boolean reply is returned
            // without interpretation.
            object[] results = this.Invoke("removeService", new object[] {
                        removeString});
            return ((bool)(results[0]));
        }

        public System.IAsyncResult BeginremoveService(string removeString, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("removeService", new object[] {
                        removeString}, callback, asyncState);
        }

        public bool EndremoveService(System.IAsyncResult asyncResult) {
            // This asyncResult must come from BeginremoveService so that the result array holds
            // this operation's boolean.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
    }
}
