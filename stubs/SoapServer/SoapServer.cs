// Stand-in for the Axis servers behind the SOAP proxies of folders 001-007 (apps not in this
// repository): one small rpc/encoded SOAP server on loopback. A request to
// /axis/services/<service> runs the method of that service's object that has the request's name
// and argument count; an exception becomes a SOAP fault.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;

namespace SoapServer
{
    public class SoapServer : IDisposable
    {
        const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, object> services = new Dictionary<string, object>();

        public readonly Discovery Discovery = new Discovery();
        public readonly Slideshow Slideshow = new Slideshow();
        public readonly Locations Locations = new Locations();
        public readonly Positions Positions;
        public readonly Collaboration Collaboration;
        public int Port { get; private set; }

        public SoapServer(string positionsFile)
        {
            Positions = new Positions(positionsFile);
            Collaboration = new Collaboration(Discovery, Positions);
            services["pocketDiscoveryService"] = Discovery;
            services["discoveryService"] = Discovery;
            services["slideshowService"] = Slideshow;
            services["locationService"] = Locations;
            services["positioningService"] = Positions;
            services["collaborationService"] = Collaboration;
        }

        /// <summary>The address of a service, for a proxy's Url.</summary>
        public string Url(string service)
        {
            return "http://127.0.0.1:" + Port + "/axis/services/" + service;
        }

        public void Start(int port)
        {
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/axis/services/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    catch (ObjectDisposedException) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Answer(context));
                }
            }) { IsBackground = true, Name = "soap" }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        void Answer(HttpListenerContext context)
        {
            string body;
            try
            {
                object service;
                if (!services.TryGetValue(context.Request.Url.Segments.Last(), out service))
                    throw new ArgumentException("No such service: " + context.Request.Url.AbsolutePath);
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                body = Call(service, request);
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException) e = e.InnerException;
                context.Response.StatusCode = 500;
                // The fault holds only faultcode and faultstring with an empty detail element,
                // whereas Axis also puts server information, such as the host name, into detail.
                body = "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>" + Escape(e.Message) + "</faultstring><detail/></soap:Fault>";
            }
            byte[] reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + Soap +
                "\" xmlns:soapenc=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" " +
                "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><soap:Body soap:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\">" +
                body + "</soap:Body></soap:Envelope>");
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = reply.Length;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        /// <summary>Runs the body's call (its first element without an id; multiRef elements carry arrays).</summary>
        static string Call(object service, XmlDocument request)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
            ns.AddNamespace("soap", Soap);
            XmlElement[] parts = request.SelectSingleNode("/soap:Envelope/soap:Body", ns).ChildNodes.OfType<XmlElement>().ToArray();
            XmlElement call = parts.First(e => !e.HasAttribute("id"));
            XmlElement[] args = call.ChildNodes.OfType<XmlElement>().ToArray();
            MethodInfo method = service.GetType().GetMethods().FirstOrDefault(m => m.Name == call.LocalName && m.GetParameters().Length == args.Length);
            if (method == null)
                throw new MissingMethodException(service.GetType().Name, call.LocalName + " with " + args.Length + " arguments");
            ParameterInfo[] types = method.GetParameters();
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                XmlElement arg = args[i];
                if (arg.HasAttribute("href"))
                    arg = parts.First(e => "#" + e.GetAttribute("id") == args[i].GetAttribute("href"));
                values[i] = Value(arg, types[i].ParameterType);
            }
            object result = method.Invoke(service, values);
            string name = call.LocalName;
            return "<ns:" + name + "Response xmlns:ns=\"" + call.NamespaceURI + "\">" +
                (method.ReturnType == typeof(void) ? "" : Encode(name + "Return", result)) + "</ns:" + name + "Response>";
        }

        static object Value(XmlElement e, Type type)
        {
            if (type.IsArray)
            {
                XmlElement[] items = e.ChildNodes.OfType<XmlElement>().ToArray();
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Value(items[i], type.GetElementType()), i);
                return array;
            }
            if (type == typeof(string)) return e.GetAttribute("nil", "http://www.w3.org/2001/XMLSchema-instance") == "true" ? null : e.InnerText;
            return Convert.ChangeType(type == typeof(bool) ? (object)XmlConvert.ToBoolean(e.InnerText) : e.InnerText, type, CultureInfo.InvariantCulture);
        }

        static string Encode(string name, object value)
        {
            if (value == null) return "<" + name + " xsi:nil=\"true\"/>";
            Array array = value as Array;
            if (array != null)
            {
                string itemType = XsdType(value.GetType().GetElementType());
                StringBuilder sb = new StringBuilder("<" + name + " xsi:type=\"soapenc:Array\" soapenc:arrayType=\"" + itemType + "[" + array.Length + "]\">");
                foreach (object item in array) sb.Append(Encode("item", item));
                return sb.Append("</" + name + ">").ToString();
            }
            string text = value is bool ? XmlConvert.ToString((bool)value) : value is double ? XmlConvert.ToString((double)value) : Escape(value.ToString());
            return "<" + name + " xsi:type=\"" + XsdType(value.GetType()) + "\">" + text + "</" + name + ">";
        }

        static string XsdType(Type t)
        {
            // Types other than bool, double and int are all labelled xsd:string in this stub, so a
            // long or float value goes out as xsd:string, whereas Axis writes such values with
            // their own XSD types, such as xsd:long and xsd:float.
            return t == typeof(bool) ? "xsd:boolean" : t == typeof(double) ? "xsd:double" : t == typeof(int) ? "xsd:int" : "xsd:string";
        }

        static string Escape(string s)
        {
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        public static int Main(string[] args)
        {
            int port = args.Length > 1 && args[0] == "--port" ? int.Parse(args[1]) : 8080;
            string here = Path.GetDirectoryName(typeof(SoapServer).Assembly.Location);
            SoapServer server = new SoapServer(Path.Combine(here, "people.txt"));
            server.Start(port);
            Console.WriteLine("SOAP services on {0}", server.Url("<service>"));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
