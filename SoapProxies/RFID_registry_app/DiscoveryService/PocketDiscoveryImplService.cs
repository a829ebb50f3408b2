/*
 * A SOAP client proxy for a remote discovery service that looks up, registers and removes service
 * entries keyed by search strings, tag identifiers and URLs. Each remote operation has three
 * methods: a blocking call, and a Begin/End pair for the asynchronous pattern. All of them go
 * through SoapHttpClientProtocol, which serializes the argument array into an RPC-style SOAP
 * request, posts it to the Url set in the constructor, and deserializes the reply into an object
 * array whose first element is the return value. No state is kept between calls apart from the
 * inherited connection settings.
 */
namespace RFID_registry_app.DiscoveryService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these members, and the binding attribute
    /// names the SOAP binding and namespace that every method below refers to.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="pocketDiscoveryServiceSoapBinding", Namespace="http://127.0.0.1:8080/axis/services/pocketDiscoveryService")]
    public class PocketDiscoveryImplService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public PocketDiscoveryImplService() {
            // Points at the loopback address, so by default requests only reach a service on the
            // same machine. Callers can assign Url before any call to target another host.
            this.Url = "http://127.0.0.1:8080/axis/services/pocketDiscoveryService";
        }


		/// <summary>
		/// The empty action string sends an empty SOAPAction header, and the request and response
		/// elements use the service namespace. Without the namespace the server would not match the
		/// operation.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://127.0.0.1:8080/axis/services/pocketDiscoveryService", ResponseNamespace="http://127.0.0.1:8080/axis/services/pocketDiscoveryService")]
		[return: System.Xml.Serialization.SoapElementAttribute("getServiceReturn")]
		public string getService(string searchString) {
            // Blocks until the HTTP reply arrives. A SOAP fault or transport failure comes back as
            // an exception, not as a return value.
            object[] results = this.Invoke("getService", new object[] {
                        searchString});
            // Element 0 is the value the return attribute names as "getServiceReturn", and it is
            // cast to the declared return type.
            return ((string)(results[0]));
        }

		/// <summary>
		/// Starts the request without blocking. The callback runs when the reply is ready, and
		/// asyncState is handed back through the IAsyncResult.
		/// </summary>
		public System.IAsyncResult BegingetService(string searchString, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("getService", new object[] {
						searchString}, callback, asyncState);
		}
        
        /// <summary>
        /// Pass in the IAsyncResult from the matching Begin call. The call waits if the reply has
        /// not arrived yet, and any fault from the request is raised here.
        /// </summary>
        public string EndgetService(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }


		/// <summary>
		/// Returns the server's boolean verdict for removing the entry that matches removeString.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://127.0.0.1:8080/axis/services/pocketDiscoveryService", ResponseNamespace="http://127.0.0.1:8080/axis/services/pocketDiscoveryService")]
		[return: System.Xml.Serialization.SoapElementAttribute("removeServiceReturn")]
		public bool removeService(string removeString) {
            object[] results = this.Invoke("removeService", new object[] {
                        removeString});
            return ((bool)(results[0]));
        }

		public System.IAsyncResult BeginremoveService(string removeString, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("removeService", new object[] {
						removeString}, callback, asyncState);
		}
        
        public bool EndremoveService(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }


		/// <summary>
		/// This is the widest registerService overload. Its eight strings are sent positionally, in
		/// the order the array lists them, so reordering the parameters would send values under the
		/// wrong names.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://127.0.0.1:8080/axis/services/pocketDiscoveryService", ResponseNamespace="http://127.0.0.1:8080/axis/services/pocketDiscoveryService")]
		[return: System.Xml.Serialization.SoapElementAttribute("registerServiceReturn")]
		public bool registerService(string tagId, string uuId, string name, string type, string protocol, string descriptionUrl, string serviceUrl, string owner) {
            // The array order must match the parameter order the service expects for this
            // operation.
            object[] results = this.Invoke("registerService", new object[] {
                        tagId,
                        uuId,
                        name,
                        type,
                        protocol,
                        descriptionUrl,
                        serviceUrl,
                        owner});
            return ((bool)(results[0]));
        }

		/// <summary>
		/// Same argument order as the blocking overload, with the callback and state appended after
		/// the last string.
		/// </summary>
		public System.IAsyncResult BeginregisterService(string tagId, string uuId, string name, string type, string protocol, string descriptionUrl, string serviceUrl, string owner, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("registerService", new object[] {
						tagId,
						uuId,
						name,
						type,
						protocol,
						descriptionUrl,
						serviceUrl,
						owner}, callback, asyncState);
		}
        
        public bool EndregisterService(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }


		/// <summary>
		/// The C# name registerService is overloaded, so MessageName gives this overload the
		/// distinct name "registerService1". Invoke and BeginInvoke below must use that same string
		/// to select this method's metadata.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://127.0.0.1:8080/axis/services/pocketDiscoveryService", ResponseNamespace="http://127.0.0.1:8080/axis/services/pocketDiscoveryService")]
		[System.Web.Services.WebMethodAttribute(MessageName="registerService1")]
		[return: System.Xml.Serialization.SoapElementAttribute("registerServiceReturn")]
		public bool registerService(string url) {
            // Uses "registerService1" rather than "registerService" so the one-argument metadata
            // is picked up. With the other name the eight-argument signature would be used
            // instead.
            object[] results = this.Invoke("registerService1", new object[] {
                        url});
            return ((bool)(results[0]));
        }

		/// <summary>
		/// The Begin/End names carry the 1 suffix, which ties them to the single-URL overload.
		/// </summary>
		public System.IAsyncResult BeginregisterService1(string url, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("registerService1", new object[] {
						url}, callback, asyncState);
		}
        
        public bool EndregisterService1(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }


		/// <summary>
		/// A third overload that takes a tag id together with a URL. It gets the message name
		/// "registerService2" for the same reason as the one-argument overload.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://127.0.0.1:8080/axis/services/pocketDiscoveryService", ResponseNamespace="http://127.0.0.1:8080/axis/services/pocketDiscoveryService")]
		[System.Web.Services.WebMethodAttribute(MessageName="registerService2")]
		[return: System.Xml.Serialization.SoapElementAttribute("registerServiceReturn")]
		public bool registerService(string tagId, string url) {
            // The tag id is sent first and the URL second.
            object[] results = this.Invoke("registerService2", new object[] {
                        tagId,
                        url});
            return ((bool)(results[0]));
        }

		public System.IAsyncResult BeginregisterService2(string tagId, string url, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("registerService2", new object[] {
						tagId,
						url}, callback, asyncState);
		}
        
        public bool EndregisterService2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }


		/// <summary>
		/// Registers another discovery service by URL and returns the server's boolean result.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://127.0.0.1:8080/axis/services/pocketDiscoveryService", ResponseNamespace="http://127.0.0.1:8080/axis/services/pocketDiscoveryService")]
		[return: System.Xml.Serialization.SoapElementAttribute("registerDiscoveryServiceReturn")]
		public bool registerDiscoveryService(string url) {
            object[] results = this.Invoke("registerDiscoveryService", new object[] {
                        url});
            return ((bool)(results[0]));
        }

		public System.IAsyncResult BeginregisterDiscoveryService(string url, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("registerDiscoveryService", new object[] {
						url}, callback, asyncState);
		}
        
        public bool EndregisterDiscoveryService(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }


		/// <summary>
		/// Returns an array of strings describing the service at the given URL. Its length and the
		/// meaning of each slot are decided by the server.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://127.0.0.1:8080/axis/services/pocketDiscoveryService", ResponseNamespace="http://127.0.0.1:8080/axis/services/pocketDiscoveryService")]
		[return: System.Xml.Serialization.SoapElementAttribute("getInfoAboutServiceReturn")]
		public string[] getInfoAboutService(string url) {
            object[] results = this.Invoke("getInfoAboutService", new object[] {
                        url});
            // The response is deserialized as a SOAP-encoded string array before the cast.
            return ((string[])(results[0]));
        }

		public System.IAsyncResult BegingetInfoAboutService(string url, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("getInfoAboutService", new object[] {
						url}, callback, asyncState);
		}
        
        /// <summary>
        /// Gives the same array result as the blocking call once the asynchronous request
        /// completes.
        /// </summary>
        public string[] EndgetInfoAboutService(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
    }
}
