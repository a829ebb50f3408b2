// Example for the SOAP proxies: calls each service through its proxy on the server at
// http://127.0.0.1:<port>/axis/services/ (the proxies' own fixed addresses are replaced).
//   SoapExample <port>
using System;

namespace SoapExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string services = "http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8080") + "/axis/services/";

            var discovery = new RFID_registry_app.DiscoveryService.PocketDiscoveryImplService { Url = services + "pocketDiscoveryService" };
            // The service is registered under the tag id E004010012345678 and then read back with
            // getService using that same id. getInfoAboutService is asked with the address passed
            // as registerService's seventh argument.
            discovery.registerService("E004010012345678", "uuid-1", "Printer", "print", "ipp", "http://example/printer.xml", "http://example/printer", "anna");
            Console.WriteLine("Service for tag E004010012345678: {0}", discovery.getService("E004010012345678"));
            Console.WriteLine("About it: {0}", string.Join(", ", discovery.getInfoAboutService("http://example/printer")));

            var slideshow = new PowerPointCtrl.WebReference1.SlideshowImplService { Url = services + "slideshowService" };
            slideshow.startSlideshow();
            slideshow.nextSlide();
            Console.WriteLine("Slideshow started and moved on one slide");

            var locations = new Locator.LocationService.LocationImplService { Url = services + "locationService" };
            // The query point below (10.75, 59.915) lies between the smallest and largest values
            // of these two arrays: 10.74 to 10.76, and 59.91 to 59.92.
            locations.addLocation("Meeting room", new[] { 10.74, 10.76, 10.76, 10.74 }, new[] { 59.91, 59.91, 59.92, 59.92 }, 10);
            Console.WriteLine("10.75, 59.915 lies in: {0}", locations.getLocation(10.75, 59.915));

            var positions = new Locator.PositioningService.PositioningImplService { Url = services + "positioningService" };
            // Indices 0 to 2 are read without a length check, so a reply with fewer than three
            // values throws IndexOutOfRangeException.
            double[] p = positions.getPosition("anna");
            Console.WriteLine("anna is at {0}, {1}, altitude {2}", p[0], p[1], p[2]);

            var collaboration = new Login.CollaborationService.CollaborationImplService { Url = services + "collaborationService" };
            // The returned id keys every later call on this collaboration instance.
            string id = collaboration.createCollaborationInstance("anna", "Budget");
            collaboration.addPersonToCollabInst(id, "bjorn");
            collaboration.addFileToCollabInst(id, "bjorn", "calc", "q3.xls");
            Console.WriteLine("{0} ({1}): persons {2}; files {3}", collaboration.getCollabInstName(id), id,
                string.Join(", ", collaboration.getAllPersonsInCollabInst(id)), string.Join(", ", collaboration.getAllFilesInCollabInst(id)));
            return 0;
        }
    }
}
