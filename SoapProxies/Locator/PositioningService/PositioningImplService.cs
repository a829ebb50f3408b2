/*
 * Calls a remote SOAP service in RPC style through the framework's HTTP client protocol: each
 * operation packs its arguments into an object array and passes it with the operation name to
 * Invoke or BeginInvoke, then reads the first returned element. Every operation has a blocking
 * form and a Begin/End pair, where End must receive the IAsyncResult returned by the matching
 * Begin.
 */
namespace Locator.PositioningService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="positioningServiceSoapBinding", Namespace="http://127.0.0.1:8080/axis/services/positioningService")]
    public class PositioningImplService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public PositioningImplService() {
            // This is the default endpoint; callers can reassign Url before invoking to reach
            // another host.
            this.Url = "http://127.0.0.1:8080/axis/services/positioningService";
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://127.0.0.1:8080/axis/services/positioningService", ResponseNamespace="http://127.0.0.1:8080/axis/services/positioningService")]
        [return: System.Xml.Serialization.SoapElementAttribute("getPositionReturn")]
        public double[] getPosition(string username) {
            object[] results = this.Invoke("getPosition", new object[] {
                        username});
            // The single return value sits at index 0, and the cast assumes the response
            // deserialized as a double array.
            return ((double[])(results[0]));
        }
        
        public System.IAsyncResult BegingetPosition(string username, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getPosition", new object[] {
                        username}, callback, asyncState);
        }
        
        public double[] EndgetPosition(System.IAsyncResult asyncResult) {
            // EndInvoke waits until the call finishes and rethrows any failure from the request.
            object[] results = this.EndInvoke(asyncResult);
            return ((double[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://127.0.0.1:8080/axis/services/positioningService", ResponseNamespace="http://127.0.0.1:8080/axis/services/positioningService")]
        public void updatePluginReferences() {
            // The empty array means the operation takes no parameters, and it returns nothing.
            this.Invoke("updatePluginReferences", new object[0]);
        }
        
        public System.IAsyncResult BeginupdatePluginReferences(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updatePluginReferences", new object[0], callback, asyncState);
        }
        
        public void EndupdatePluginReferences(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
    }
}
