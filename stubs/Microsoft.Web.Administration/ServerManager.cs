// Stand-in for Microsoft.Web.Administration (the IIS management library): only the members SM and SM79 call.
// IIS's applicationHost.config is replaced by the file the IIS_APPLICATIONHOST_CONFIG environment variable names,
// in the same form: <configuration><system.applicationHost><applicationPools><add name="Pool" /> ...
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ServerManager : IDisposable
    {
        public ApplicationPoolCollection ApplicationPools { get; }

        public ServerManager()
        {
            var config = XDocument.Load(Environment.GetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG"));
            ApplicationPools = new ApplicationPoolCollection(config.Root.Element("system.applicationHost").Element("applicationPools")
                .Elements("add").Select(e => new ApplicationPool((string)e.Attribute("name"))));
        }

        public void Dispose() { }
    }

    public class ApplicationPoolCollection : IEnumerable<ApplicationPool>
    {
        readonly List<ApplicationPool> pools;
        internal ApplicationPoolCollection(IEnumerable<ApplicationPool> pools) { this.pools = pools.ToList(); }
        public IEnumerator<ApplicationPool> GetEnumerator() => pools.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ApplicationPool
    {
        internal ApplicationPool(string name) { Name = name; }
        public string Name { get; }
    }
}
