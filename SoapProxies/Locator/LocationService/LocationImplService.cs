#pragma warning disable 1591

namespace Locator.LocationService {
    
    
    /// <summary>
    /// DebuggerStepThrough makes the debugger skip over these members when stepping; the binding
    /// attribute names the SOAP binding and namespace that the RPC attributes below repeat.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="locationServiceSoapBinding", Namespace="http://127.0.0.1:8080/axis/services/locationService")]
    public class LocationImplService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public LocationImplService() {
            // The endpoint is only a default; callers can assign Url after construction to point
            // the same proxy at another server before any call.
            this.Url = "http://127.0.0.1:8080/axis/services/locationService";
        }
        
        /// <summary>
        /// An empty SOAPAction is sent and both messages are qualified with the service namespace;
        /// the return attribute names the response element that is read back into results[0].
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://127.0.0.1:8080/axis/services/locationService", ResponseNamespace=
            "http://127.0.0.1:8080/axis/services/locationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("addLocationReturn")]
        public bool addLocation(string locationName, double[] longitudes, double[] latitudes, int altitude) {
            // The values are matched to this method's parameters by position, so the array order
            // must follow the signature.
            object[] results = this.Invoke("addLocation", new object[] {
                        locationName,
                        longitudes,
                        latitudes,
                        altitude});
            // Invoke blocks until the response arrives; a SOAP fault surfaces as a SoapException,
            // so false only reflects what the service itself returned.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Starts the same request without blocking; callback runs on completion and asyncState is
        /// carried in the returned IAsyncResult.
        /// </summary>
        public System.IAsyncResult BeginaddLocation(string locationName, double[] longitudes, double[] latitudes, int altitude, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("addLocation", new object[] {
                        locationName,
                        longitudes,
                        latitudes,
                        altitude}, callback, asyncState);
        }
        
        public bool EndaddLocation(System.IAsyncResult asyncResult) {
            // EndInvoke waits if the call is still running and rethrows any fault or transport
            // error raised during it.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://127.0.0.1:8080/axis/services/locationService", ResponseNamespace=
            "http://127.0.0.1:8080/axis/services/locationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("removeLocatoinReturn")]
        public bool removeLocatoin(string locationName) {
            // The operation string is spelled exactly like the method name, since Invoke looks the
            // call up by that name.
            object[] results = this.Invoke("removeLocatoin", new object[] {
                        locationName});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginremoveLocatoin(string locationName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("removeLocatoin", new object[] {
                        locationName}, callback, asyncState);
        }
        
        public bool EndremoveLocatoin(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://127.0.0.1:8080/axis/services/locationService", ResponseNamespace=
            "http://127.0.0.1:8080/axis/services/locationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getLocationReturn")]
        public string getLocation(double longitude, double latitude, int altitude, int altitudeErrorMargin) {
            object[] results = this.Invoke("getLocation", new object[] {
                        longitude,
                        latitude,
                        altitude,
                        altitudeErrorMargin});
            // The string reply is cast directly from results[0]; a missing value yields null
            // rather than an exception.
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegingetLocation(double longitude, double latitude, int altitude, int altitudeErrorMargin, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getLocation", new object[] {
                        longitude,
                        latitude,
                        altitude,
                        altitudeErrorMargin}, callback, asyncState);
        }
        
        public string EndgetLocation(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// C# overloads share one name, so MessageName gives this two-argument version its own key,
        /// getLocation1, while the response element keeps the getLocationReturn name.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://127.0.0.1:8080/axis/services/locationService", ResponseNamespace=
            "http://127.0.0.1:8080/axis/services/locationService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getLocationReturn")]
        [System.Web.Services.WebMethodAttribute(MessageName="getLocation1")]
        public string getLocation(double longitude, double latitude) {
            // Invoke and the Begin/End pair below look up metadata by this message name, so all
            // three strings must stay equal to MessageName.
            object[] results = this.Invoke("getLocation1", new object[] {
                        longitude,
                        latitude});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The 1 suffix keeps this async pair from clashing with BegingetLocation and
        /// EndgetLocation of the four-argument overload.
        /// </summary>
        public System.IAsyncResult BegingetLocation1(double longitude, double latitude, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getLocation1", new object[] {
                        longitude,
                        latitude}, callback, asyncState);
        }
        
        /// <summary>
        /// Must receive an IAsyncResult from BegingetLocation1, not from BegingetLocation.
        /// </summary>
        public string EndgetLocation1(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}

#pragma warning restore 1591
