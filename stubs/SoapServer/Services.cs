// The in-memory logic of the services the SOAP stand-in serves (see SoapServer.cs). Method names
// and parameters are those the proxies call; overloads differ by argument count.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SoapServer
{
    /// <summary>The discovery registry: services by tag id, name and URL, and other registries.</summary>
    public class Discovery
    {
        public class Entry
        {
            public string TagId, UuId, Name, Type, Protocol, DescriptionUrl, ServiceUrl, Owner;
        }

        public readonly List<Entry> Entries = new List<Entry>();
        public readonly List<string> DiscoveryServices = new List<string>();

        bool Add(Entry e)
        {
            if (string.IsNullOrEmpty(e.ServiceUrl))
                throw new ArgumentException("A service needs its URL.");
            lock (Entries)
            {
                Entries.RemoveAll(x => x.ServiceUrl == e.ServiceUrl && x.TagId == e.TagId);
                Entries.Add(e);
            }
            return true;
        }

        public bool registerService(string url)
        {
            return Add(new Entry { Name = url, ServiceUrl = url });
        }

        public bool registerService(string tagId, string url)
        {
            return Add(new Entry { TagId = tagId, Name = url, ServiceUrl = url });
        }

        public bool registerService(string tagId, string name, string type, string protocol, string descriptionUrl, string serviceUrl)
        {
            return registerService(tagId, null, name, type, protocol, descriptionUrl, serviceUrl, null);
        }

        public bool registerService(string tagId, string uuId, string name, string type, string protocol, string descriptionUrl, string serviceUrl)
        {
            return registerService(tagId, uuId, name, type, protocol, descriptionUrl, serviceUrl, null);
        }

        public bool registerService(string tagId, string uuId, string name, string type, string protocol, string descriptionUrl, string serviceUrl, string owner)
        {
            return Add(new Entry { TagId = tagId, UuId = uuId, Name = name, Type = type, Protocol = protocol, DescriptionUrl = descriptionUrl, ServiceUrl = serviceUrl, Owner = owner });
        }

        /// <summary>The URL of the service with this tag id, else of the first whose name or type holds the text; "" when none.</summary>
        public string getService(string searchString)
        {
            lock (Entries)
            {
                Entry e = Entries.FirstOrDefault(x => x.TagId == searchString) ?? Entries.FirstOrDefault(x =>
                    (x.Name ?? "").IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0 ||
                    (x.Type ?? "").IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0);
                return e == null ? "" : e.ServiceUrl;
            }
        }

        /// <summary>Removes the services with this tag id or URL.</summary>
        public bool removeService(string removeString)
        {
            lock (Entries) return Entries.RemoveAll(x => x.TagId == removeString || x.ServiceUrl == removeString) > 0;
        }

        public bool registerDiscoveryService(string url)
        {
            lock (DiscoveryServices)
            {
                if (!DiscoveryServices.Contains(url)) DiscoveryServices.Add(url);
            }
            return true;
        }

        /// <summary>Name, type, protocol, description URL and owner of the service at this URL.</summary>
        public string[] getInfoAboutService(string url)
        {
            lock (Entries)
            {
                Entry e = Entries.FirstOrDefault(x => x.ServiceUrl == url);
                if (e == null) throw new ArgumentException("No service is registered at " + url);
                return new[] { e.Name, e.Type, e.Protocol, e.DescriptionUrl, e.Owner };
            }
        }
    }

    /// <summary>The slideshow: started or not, and the slide shown.</summary>
    public class Slideshow
    {
        public bool Running;
        public int Slide;

        public void startSlideshow()
        {
            Running = true;
            Slide = 1;
        }

        public void nextSlide()
        {
            if (!Running) throw new InvalidOperationException("The slideshow is not running.");
            Slide++;
        }

        public void previousSlide()
        {
            if (!Running) throw new InvalidOperationException("The slideshow is not running.");
            Slide = Math.Max(1, Slide - 1);
        }
    }

    /// <summary>Named areas (outlines of longitude and latitude at an altitude) and the area a point lies in.</summary>
    public class Locations
    {
        class Area
        {
            public double[] Longitudes, Latitudes;
            public int Altitude;
        }

        readonly Dictionary<string, Area> areas = new Dictionary<string, Area>();

        public bool addLocation(string locationName, double[] longitudes, double[] latitudes, int altitude)
        {
            if (longitudes.Length != latitudes.Length || longitudes.Length < 3) return false;
            lock (areas) areas[locationName] = new Area { Longitudes = longitudes, Latitudes = latitudes, Altitude = altitude };
            return true;
        }

        public bool removeLocatoin(string locationName)
        {
            lock (areas) return areas.Remove(locationName);
        }

        /// <summary>The area holding the point whose altitude is within the margin; "" when none.</summary>
        public string getLocation(double longitude, double latitude, int altitude, int altitudeErrorMargin)
        {
            lock (areas)
                return areas.Where(a => Math.Abs(a.Value.Altitude - altitude) <= altitudeErrorMargin && Inside(a.Value, longitude, latitude))
                    .Select(a => a.Key).FirstOrDefault() ?? "";
        }

        public string getLocation(double longitude, double latitude)
        {
            lock (areas) return areas.Where(a => Inside(a.Value, longitude, latitude)).Select(a => a.Key).FirstOrDefault() ?? "";
        }

        /// <summary>Even-odd rule: a ray from the point crosses the outline an odd number of times.</summary>
        static bool Inside(Area a, double x, double y)
        {
            bool inside = false;
            for (int i = 0, j = a.Longitudes.Length - 1; i < a.Longitudes.Length; j = i++)
            {
                double xi = a.Longitudes[i], yi = a.Latitudes[i], xj = a.Longitudes[j], yj = a.Latitudes[j];
                if ((yi > y) != (yj > y) && x < (xj - xi) * (y - yi) / (yj - yi) + xi) inside = !inside;
            }
            return inside;
        }
    }

    /// <summary>People read from a data file: "username;full name;longitude;latitude;altitude".</summary>
    public class Positions
    {
        readonly string file;
        public Dictionary<string, string[]> People = new Dictionary<string, string[]>();

        public Positions(string file)
        {
            this.file = file;
            updatePluginReferences();
        }

        /// <summary>Longitude, latitude and altitude of the user.</summary>
        public double[] getPosition(string username)
        {
            string[] p;
            if (!People.TryGetValue(username, out p)) throw new ArgumentException("Unknown user " + username);
            return p.Skip(2).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>Reads the data file again.</summary>
        public void updatePluginReferences()
        {
            People = File.ReadAllLines(file).Where(l => l.Length > 0 && l[0] != '#').Select(l => l.Split(';'))
                .ToDictionary(p => p[0], p => p);
        }
    }

    /// <summary>Collaboration instances: an owner and a name, persons, services and files.</summary>
    public class Collaboration
    {
        class Instance
        {
            public string Name, Owner;
            public List<string> Persons = new List<string>(), Services = new List<string>(), Files = new List<string>();
        }

        readonly Discovery discovery;
        readonly Positions people;
        readonly Dictionary<string, Instance> instances = new Dictionary<string, Instance>();
        int lastId;

        public Collaboration(Discovery discovery, Positions people)
        {
            this.discovery = discovery;
            this.people = people;
        }

        Instance Get(string id)
        {
            Instance i;
            if (!instances.TryGetValue(id, out i)) throw new ArgumentException("No collaboration instance " + id);
            return i;
        }

        public string[] getAllServices()
        {
            lock (discovery.Entries) return discovery.Entries.Select(e => e.ServiceUrl).ToArray();
        }

        public string[] getInfoAboutService(string url)
        {
            return discovery.getInfoAboutService(url);
        }

        public string createCollaborationInstance(string username, string collabInstName)
        {
            lock (instances)
            {
                string id = "collab" + (++lastId);
                Instance i = new Instance { Name = collabInstName, Owner = username };
                i.Persons.Add(username);
                instances[id] = i;
                return id;
            }
        }

        /// <summary>Only the owner removes an instance.</summary>
        public bool removeCollaborationInstance(string collabInstId, string username)
        {
            lock (instances) return instances.ContainsKey(collabInstId) && Get(collabInstId).Owner == username && instances.Remove(collabInstId);
        }

        static bool AddTo(List<string> list, string item)
        {
            if (list.Contains(item)) return false;
            list.Add(item);
            return true;
        }

        public bool addPersonToCollabInst(string collabInstId, string username)
        {
            lock (instances) return AddTo(Get(collabInstId).Persons, username);
        }

        public bool removePersonFromCollabInst(string collabInstId, string username)
        {
            lock (instances) return Get(collabInstId).Persons.Remove(username);
        }

        public bool addServiceToCollabInst(string collabInstId, string descriptionUrl)
        {
            lock (instances) return AddTo(Get(collabInstId).Services, descriptionUrl);
        }

        public bool removeServiceFromCollabInst(string collabInstId, string descriptionUrl)
        {
            lock (instances) return Get(collabInstId).Services.Remove(descriptionUrl);
        }

        /// <summary>Files are kept as "username/appName/fileName"; only a person of the instance adds one.</summary>
        public bool addFileToCollabInst(string collabInstId, string username, string appName, string fileName)
        {
            lock (instances) return Get(collabInstId).Persons.Contains(username) && AddTo(Get(collabInstId).Files, username + "/" + appName + "/" + fileName);
        }

        public bool removeFileFromCollabInst(string collabInstId, string username, string appName, string fileName)
        {
            lock (instances) return Get(collabInstId).Files.Remove(username + "/" + appName + "/" + fileName);
        }

        public string[] getAllCollaborationInstances()
        {
            lock (instances) return instances.Keys.ToArray();
        }

        public string[] getAllPersons()
        {
            lock (instances) return people.People.Keys.Union(instances.Values.SelectMany(i => i.Persons)).ToArray();
        }

        public string[] getPersonsFiles(string username)
        {
            lock (instances) return instances.Values.SelectMany(i => i.Files).Where(f => f.StartsWith(username + "/")).ToArray();
        }

        public string[] getPersonsCollaborationInstances(string username)
        {
            lock (instances) return instances.Where(i => i.Value.Persons.Contains(username)).Select(i => i.Key).ToArray();
        }

        public string[] getAllPersonsInCollabInst(string collabInstId)
        {
            lock (instances) return Get(collabInstId).Persons.ToArray();
        }

        public string[] getAllServicesInCollabInst(string collabInstId)
        {
            lock (instances) return Get(collabInstId).Services.ToArray();
        }

        public string[] getAllFilesInCollabInst(string collabInstId)
        {
            lock (instances) return Get(collabInstId).Files.ToArray();
        }

        public string getCollabInstName(string collabInstId)
        {
            lock (instances) return Get(collabInstId).Name;
        }

        /// <summary>The full name from the people file; the user name when it has none.</summary>
        public string getPersonsFullName(string username)
        {
            string[] p;
            return people.People.TryGetValue(username, out p) ? p[1] : username;
        }
    }
}
