// Stand-in for System.Management (the WMI client of Windows): only the members lisr and SM6 call.
// WMI itself is replaced by a local repository file named by the WMI_REPOSITORY environment variable,
// one object a line:  namespace|class|Prop=Value;Prop=Value   (blank lines and lines starting with # are skipped).
// __Namespace instances of a namespace are the child namespaces that appear in the file.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    static class Repository
    {
        static IEnumerable<string[]> Lines()
        {
            string file = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                throw new ManagementException("WMI is not available (WMI_REPOSITORY names no file)");
            return File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != '#')
                .Select(l => l.Split(new[] { '|' }, 3));
        }

        // "\\server\root\x" and "root\x" name the same namespace.
        internal static string Normalize(string ns)
        {
            if (ns.StartsWith(@"\\")) ns = ns.Substring(ns.IndexOf('\\', 2) + 1);
            return ns.TrimEnd('\\');
        }

        internal static bool NamespaceExists(string ns) =>
            Lines().Any(f => Same(f[0], ns) || f[0].StartsWith(ns + @"\", StringComparison.OrdinalIgnoreCase));

        internal static ManagementObjectCollection Instances(string ns, string cls)
        {
            if (!NamespaceExists(ns)) throw new ManagementException("Invalid namespace");
            if (Same(cls, "__Namespace"))
                return new ManagementObjectCollection(Lines().Where(f => f[0].StartsWith(ns + @"\", StringComparison.OrdinalIgnoreCase))
                    .Select(f => f[0].Substring(ns.Length + 1).Split('\\')[0]).Distinct(StringComparer.OrdinalIgnoreCase)
                    .Select(n => new ManagementObject(new[] { new PropertyData("Name", n) })));
            return new ManagementObjectCollection(Lines().Where(f => Same(f[0], ns) && Same(f[1], cls))
                .Select(f => new ManagementObject((f.Length > 2 ? f[2] : "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => p.Split(new[] { '=' }, 2)).Select(p => new PropertyData(p[0], p.Length > 1 ? p[1] : null)))));
        }

        internal static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    public class ManagementPath
    {
        public ManagementPath() { }
    }

    public class ManagementScope
    {
        internal readonly string Namespace;
        public ManagementScope(string path) { Namespace = Repository.Normalize(path); }
        public bool IsConnected { get; private set; }

        public void Connect()
        {
            if (!Repository.NamespaceExists(Namespace)) throw new ManagementException("Invalid namespace");
            IsConnected = true;
        }
    }

    public class ObjectQuery
    {
        internal readonly string QueryString;
        public ObjectQuery(string query) { QueryString = query; }
    }

    public class ManagementObjectSearcher
    {
        readonly ManagementScope scope;
        readonly ObjectQuery query;
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) { this.scope = scope; this.query = query; }

        // Only "select * from Class" queries.
        public ManagementObjectCollection Get()
        {
            string[] words = query.QueryString.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int from = Array.FindIndex(words, w => Repository.Same(w, "from"));
            if (from < 0 || from + 1 >= words.Length) throw new ManagementException("Invalid query");
            return Repository.Instances(scope.Namespace, words[from + 1]);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        readonly List<ManagementObject> objects;
        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects) { this.objects = objects.ToList(); }

        public ManagementObjectEnumerator GetEnumerator() => new ManagementObjectEnumerator(objects.GetEnumerator());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public class ManagementObjectEnumerator : IEnumerator
        {
            List<ManagementObject>.Enumerator inner;
            internal ManagementObjectEnumerator(List<ManagementObject>.Enumerator inner) { this.inner = inner; }
            public ManagementObject Current => inner.Current;
            object IEnumerator.Current => Current;
            public bool MoveNext() => inner.MoveNext();
            void IEnumerator.Reset() => throw new NotSupportedException();
        }
    }

    public class ManagementObject
    {
        internal ManagementObject(IEnumerable<PropertyData> properties) { Properties = new PropertyDataCollection(properties); }
        public PropertyDataCollection Properties { get; }
        public object this[string propertyName] => Properties.Get(propertyName).Value;
    }

    public class ManagementClass
    {
        readonly string ns, cls;

        // path is "namespace:Class".
        public ManagementClass(string path)
        {
            int colon = path.LastIndexOf(':');
            ns = Repository.Normalize(path.Substring(0, colon));
            cls = path.Substring(colon + 1);
        }

        public void Get()
        {
            if (GetInstances().Cast<ManagementObject>().FirstOrDefault() == null) throw new ManagementException("Not found");
        }

        public ManagementObjectCollection GetInstances() => Repository.Instances(ns, cls);
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; }
    }

    public class PropertyDataCollection : IEnumerable
    {
        readonly List<PropertyData> properties;
        internal PropertyDataCollection(IEnumerable<PropertyData> properties) { this.properties = properties.ToList(); }

        internal PropertyData Get(string name) =>
            properties.FirstOrDefault(p => Repository.Same(p.Name, name)) ?? throw new ManagementException("Not found");

        public IEnumerator GetEnumerator() => properties.GetEnumerator();
    }
}
