/*
 * Sends three parameterless remote commands (start a slideshow, advance a slide, go back a slide)
 * as SOAP requests over HTTP. Each command has a blocking method and a Begin/End asynchronous
 * pair. All of them pass the operation name and an empty argument array to the inherited Invoke,
 * BeginInvoke or EndInvoke, and go to the endpoint held in Url.
 */
namespace PowerPointCtrl.WebReference1 {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Web.Services.WebServiceBindingAttribute(Name="slideshowServiceSoapBinding", Namespace="http://localhost:8080/axis/services/slideshowService")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SlideshowImplService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public SlideshowImplService() {
            // Every later call reads Url, so it can be changed after construction to target
            // another endpoint.
            this.Url = "http://203.0.113.10:8080/axis/services/slideshowService";
        }
        
        /// <summary>
        /// RPC-style binding with an empty SOAP action; the request namespace differs from the
        /// response namespace, so both must match the server.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://osgi.selvitor.no", ResponseNamespace="http://localhost:8080/axis/services/slideshowService")]
        public void startSlideshow() {
            this.Invoke("startSlideshow", new object[0]);
        }
        
        /// <summary>
        /// The callback and asyncState pass through unchanged, and the returned IAsyncResult must
        /// later be handed to EndstartSlideshow.
        /// </summary>
        public System.IAsyncResult BeginstartSlideshow(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("startSlideshow", new object[0], callback, asyncState);
        }
        
        public void EndstartSlideshow(System.IAsyncResult asyncResult) {
            // EndInvoke waits if the call is still running, and any SOAP fault or transport error
            // is thrown here.
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://osgi.selvitor.no", ResponseNamespace="http://localhost:8080/axis/services/slideshowService")]
        public void nextSlide() {
            this.Invoke("nextSlide", new object[0]);
        }
        
        public System.IAsyncResult BeginnextSlide(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("nextSlide", new object[0], callback, asyncState);
        }
        
        public void EndnextSlide(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://osgi.selvitor.no", ResponseNamespace="http://localhost:8080/axis/services/slideshowService")]
        public void previousSlide() {
            this.Invoke("previousSlide", new object[0]);
        }
        
        public System.IAsyncResult BeginpreviousSlide(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("previousSlide", new object[0], callback, asyncState);
        }
        
        public void EndpreviousSlide(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
    }
}
