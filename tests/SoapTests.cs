using System;
using System.IO;
using System.Threading;
using System.Web.Services.Protocols;
using Xunit;

namespace Tests
{
    /// <summary>The SOAP stand-in server on a loopback port, with its people file.</summary>
    public sealed class SoapFixture : IDisposable
    {
        static int nextPort = 18080;
        public readonly SoapServer.SoapServer Server;

        public SoapFixture()
        {
            Server = new SoapServer.SoapServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "people.txt"));
            // Interlocked.Increment returns the new value, so ports start at 18081 and no two
            // fixtures in one process share a port.
            Server.Start(Interlocked.Increment(ref nextPort));
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    public class SoapTests : IClassFixture<SoapFixture>
    {
        readonly SoapServer.SoapServer server;

        public SoapTests(SoapFixture fixture)
        {
            server = fixture.Server;
        }

        [Fact]
        public void Discovery_registers_finds_describes_and_removes()
        {
            var pocket = new RFID_registry_app.DiscoveryService.PocketDiscoveryImplService { Url = server.Url("pocketDiscoveryService") };
            // Registrations with eight, two and one arguments all succeed, because the server
            // picks its method by the call's argument count.
            Assert.True(pocket.registerService("E0040100AA", "u-1", "Printer", "print", "ipp", "http://desc/p", "http://svc/printer", "anna"));
            Assert.True(pocket.registerService("E0040100BB", "http://svc/lamp"));
            Assert.True(pocket.registerService("http://svc/door"));
            Assert.Equal("http://svc/printer", pocket.getService("E0040100AA"));
            // The same service is found both by its tag ID and by the print value it was
            // registered with.
            Assert.Equal("http://svc/printer", pocket.getService("print"));
            // The info holds five of the eight registration values in their original order; the
            // tag ID, u-1 and the service URL are left out.
            Assert.Equal(new[] { "Printer", "print", "ipp", "http://desc/p", "anna" }, pocket.getInfoAboutService("http://svc/printer"));
            Assert.True(pocket.registerDiscoveryService("http://other/discovery"));
            // registerDiscoveryService returns only a flag, so its effect is read from the server
            // object directly.
            Assert.Contains("http://other/discovery", server.Discovery.DiscoveryServices);

            // discoveryService and pocketDiscoveryService map to one Discovery object, so a
            // service registered through either proxy is visible to both.
            var registry = new RFID_registry_app.WebReference.DiscoveryImplService { Url = server.Url("discoveryService") };
            Assert.True(registry.registerService("E0040100CC", "Beamer", "show", "http", "http://desc/b", "http://svc/beamer"));
            var ctrl = new PowerPointCtrl.WebReference.DiscoveryImplService { Url = server.Url("discoveryService") };
            Assert.True(ctrl.registerService("E0040100DD", "u-2", "Screen", "show", "http", "http://desc/s", "http://svc/screen"));
            Assert.Equal("http://svc/beamer", ctrl.getService("E0040100CC"));
            Assert.True(ctrl.removeService("E0040100CC"));
            // After removal, getService returns an empty string rather than a fault, and a second
            // removal of the same tag returns false.
            Assert.Equal("", ctrl.getService("E0040100CC"));
            Assert.False(ctrl.removeService("E0040100CC"));
        }

        [Fact]
        public void A_server_fault_reaches_the_caller()
        {
            var pocket = new RFID_registry_app.DiscoveryService.PocketDiscoveryImplService { Url = server.Url("pocketDiscoveryService") };
            // The Begin/End pair takes the asynchronous path. The server's exception text travels
            // as faultstring, and EndgetInfoAboutService rethrows it as a SoapException.
            var e = Assert.Throws<SoapException>(() => pocket.EndgetInfoAboutService(pocket.BegingetInfoAboutService("http://nowhere", null, null)));
            Assert.Contains("No service is registered", e.Message);
        }
    
        [Fact]
        public void Slideshow_starts_and_moves_between_slides()
        {
            var show = new PowerPointCtrl.WebReference1.SlideshowImplService { Url = server.Url("slideshowService") };
            show.startSlideshow();
            show.nextSlide();
            // The start is followed by two moves forward, one of them asynchronous, and one move
            // back, which must leave slide 2.
            show.EndnextSlide(show.BeginnextSlide(null, null));
            show.previousSlide();
            Assert.Equal(2, server.Slideshow.Slide);
        }

        [Fact]
        public void Locations_find_the_area_of_a_point()
        {
            var locator = new Locator.LocationService.LocationImplService { Url = server.Url("locationService") };
            // The two arrays give the corners (10, 59), (11, 59), (11, 60) and (10, 60) of a
            // square, while a two-corner Line is refused.
            Assert.True(locator.addLocation("Lab", new[] { 10.0, 11.0, 11.0, 10.0 }, new[] { 59.0, 59.0, 60.0, 60.0 }, 20));
            Assert.False(locator.addLocation("Line", new[] { 10.0, 11.0 }, new[] { 59.0, 59.0 }, 0));
            Assert.Equal("Lab", locator.getLocation(10.5, 59.5));
            // With the two extra numbers, 22 and 5 still find Lab but 40 and 5 do not; Lab was
            // added with 20.
            Assert.Equal("Lab", locator.EndgetLocation(locator.BegingetLocation(10.5, 59.5, 22, 5, null, null)));
            Assert.Equal("", locator.getLocation(10.5, 59.5, 40, 5));
            // 12.0 lies outside the square's range of 10 to 11, so no area matches.
            Assert.Equal("", locator.getLocation(12.0, 59.5));
            // The name must match the proxy's spelling, since the server looks the method up by
            // the call element's name.
            Assert.True(locator.removeLocatoin("Lab"));
            Assert.Equal("", locator.getLocation(10.5, 59.5));
        }

        [Fact]
        public void Positions_come_from_the_people_file()
        {
            var positions = new Locator.PositioningService.PositioningImplService { Url = server.Url("positioningService") };
            // These three numbers come from that user's line in people.txt.
            Assert.Equal(new[] { 10.7461, 59.9127, 30 }, positions.getPosition("bjorn"));
            positions.updatePluginReferences();
            // An unknown user makes the server method throw, and the client receives that as a
            // fault.
            Assert.Throws<SoapException>(() => positions.getPosition("nobody"));
        }

        [Fact]
        public void Collaboration_keeps_persons_services_and_files()
        {
            var collab = new Login.CollaborationService.CollaborationImplService { Url = server.Url("collaborationService") };
            // The creator becomes the first member, as getAllPersonsInCollabInst shows below.
            string id = collab.createCollaborationInstance("anna", "Budget");
            Assert.Equal("Budget", collab.getCollabInstName(id));
            Assert.True(collab.addPersonToCollabInst(id, "bjorn"));
            // Adding the same person a second time returns false instead of making a duplicate.
            Assert.False(collab.addPersonToCollabInst(id, "bjorn"));
            Assert.True(collab.addServiceToCollabInst(id, "http://desc/p"));
            Assert.True(collab.addFileToCollabInst(id, "bjorn", "calc", "q3.xls"));
            // A file from a person who is not a member is refused.
            Assert.False(collab.addFileToCollabInst(id, "carla", "calc", "q4.xls"));
            Assert.Equal(new[] { "anna", "bjorn" }, collab.getAllPersonsInCollabInst(id));
            // Files are listed as person, app and file name joined with slashes.
            Assert.Equal(new[] { "bjorn/calc/q3.xls" }, collab.getPersonsFiles("bjorn"));
            Assert.Equal("Carla Moe", collab.getPersonsFullName("carla"));
            Assert.Contains(id, collab.getPersonsCollaborationInstances("bjorn"));

            ManualResetEvent done = new ManualResetEvent(false);
            string[] files = null;
            // The handler is attached before the Async call starts, and the wait bounds the test
            // at five seconds if the Completed event never fires.
            collab.getAllFilesInCollabInstCompleted += (sender, e) => { files = e.Result; done.Set(); };
            collab.getAllFilesInCollabInstAsync(id);
            Assert.True(done.WaitOne(5000));
            Assert.Equal(new[] { "bjorn/calc/q3.xls" }, files);

            // Only the creator can remove the instance; after removal, its ID makes
            // getCollabInstName fault.
            Assert.False(collab.removeCollaborationInstance(id, "bjorn"));
            Assert.True(collab.removeCollaborationInstance(id, "anna"));
            Assert.Throws<SoapException>(() => collab.getCollabInstName(id));
        }
    }
}
