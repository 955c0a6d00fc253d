/*
 * A LicenseContext that finds and caches runtime license keys. On the first GetSavedLicenseKey
 * call it looks for a license source in this order: the AppDomain license file, the entry
 * assembly's ".licenses" resource, or the first loaded assembly carrying one. It deserializes the
 * source through a restricted binder and keeps the contained hashtable only when the embedded name
 * equals the expected uppercase file name. Later calls just look up the type's assembly-qualified
 * name in that cached table.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Reflection.Emit;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security;
    using System.Security.Permissions;

    internal class ipz60ap : LicenseContext
    {
        /// <summary>
        /// Null until the first lookup. It becomes an empty Hashtable when no source matches, so
        /// the search never repeats.
        /// </summary>
        internal Hashtable ig;
        public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly)
        {
            if (this.ig == null)
            {
                Uri uri = null;
                if (resourceAssembly == null)
                {
                    string licenseFile = AppDomain.CurrentDomain.SetupInformation.LicenseFile;
                    string applicationBase = null;
                    FileIOPermission permission = new FileIOPermission(PermissionState.Unrestricted);
                    // File IO is asserted only while reading ApplicationBase and is reverted in
                    // finally.
                    permission.Assert();
                    try
                    {
                        applicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                    }
                    finally
                    {
                        CodeAccessPermission.RevertAssert();
                    }
                    if ((licenseFile != null) && (applicationBase != null))
                    {
                        uri = new Uri(new Uri(applicationBase), licenseFile);
                    }
                }
                // When a license file URI was found, the assembly search is skipped and the URI is
                // read below.
                if ((uri == null) && (resourceAssembly == null))
                {
                    resourceAssembly = Assembly.GetEntryAssembly();
                    if (resourceAssembly == null)
                    {
                        foreach (Assembly candidate in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            // Dynamic assemblies are skipped before their code base is read.
                            if (candidate is AssemblyBuilder)
                            {
                                continue;
                            }
                            string localPath = new Uri(candidate.EscapedCodeBase, true).LocalPath;
                            localPath = new FileInfo(localPath).Name;
                            // Tries the exact resource name first and then a case-insensitive
                            // match.
                            Stream manifestResourceStream = candidate.GetManifestResourceStream(localPath + ".licenses");
                            if (manifestResourceStream == null)
                            {
                                manifestResourceStream = this.FindResourceStream(candidate, localPath + ".licenses");
                            }
                            if (manifestResourceStream != null)
                            {
                                this.a(manifestResourceStream, localPath.ToUpper(CultureInfo.InvariantCulture), this);
                                // Stops at the first assembly with a resource even if its embedded
                                // name does not match, in which case ig stays null.
                                break;
                            }
                        }
                    }
                    else
                    {
                        string key = new Uri(resourceAssembly.EscapedCodeBase, true).LocalPath;
                        key = new FileInfo(key).Name;
                        string resourceName = key + ".licenses";
                        Stream licenseStream = resourceAssembly.GetManifestResourceStream(resourceName);
                        if (licenseStream == null)
                        {
                            string matchedName = null;
                            CompareInfo compareInfo = CultureInfo.InvariantCulture.CompareInfo;
                            foreach (string name in resourceAssembly.GetManifestResourceNames())
                            {
                                if (compareInfo.Compare(name, resourceName, CompareOptions.IgnoreCase) == 0)
                                {
                                    matchedName = name;
                                    break;
                                }
                            }
                            if (matchedName != null)
                            {
                                licenseStream = resourceAssembly.GetManifestResourceStream(matchedName);
                            }
                        }
                        if (licenseStream != null)
                        {
                            // The expected name is the assembly's file name in invariant
                            // uppercase, such as "MYAPP.EXE".
                            this.a(licenseStream, key.ToUpper(CultureInfo.InvariantCulture), this);
                        }
                    }
                }
                if ((uri != null) && (this.ig == null))
                {
                    Stream uriStream = OpenLicenseUri(uri);
                    if (uriStream != null)
                    {
                        string[] segments = uri.Segments;
                        string lastSegment = segments[segments.Length - 1];
                        // The expected name is the last URI segment without its final extension,
                        // so "app.exe.licenses" becomes "APP.EXE".
                        this.a(uriStream, lastSegment.Substring(0, lastSegment.LastIndexOf(".")).ToUpper(CultureInfo.InvariantCulture), this);
                    }
                }
                if (this.ig == null)
                {
                    this.ig = new Hashtable();
                }
            }
            // Types with no entry yield null.
            return (string) this.ig[type.AssemblyQualifiedName];
        }

        private Stream FindResourceStream(Assembly assembly, string resourceName)
        {
            CompareInfo compareInfo = CultureInfo.InvariantCulture.CompareInfo;
            foreach (string str in assembly.GetManifestResourceNames())
            {
                if (compareInfo.Compare(str, resourceName, CompareOptions.IgnoreCase) == 0)
                {
                    resourceName = str;
                    break;
                }
            }
            // When no name matches case-insensitively, the original name is used and the call may
            // return null.
            return assembly.GetManifestResourceStream(resourceName);
        }

        internal void a(Stream stream, string cryptoKey, ipz60ap context)
        {
            IFormatter formatter = new BinaryFormatter();
            formatter.Binder = new LicenseBinder();
            // Deserialization runs with only the serialization formatter permission asserted. Both
            // the assert and PermitOnly are reverted in finally.
            new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).PermitOnly();
            new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).Assert();
            object obj2 = null;
            try
            {
                obj2 = formatter.Deserialize(stream);
            }
            finally
            {
                CodeAccessPermission.RevertAssert();
                CodeAccessPermission.RevertPermitOnly();
            }
            if (obj2 is object[])
            {
                object[] objArray = (object[]) obj2;
                // The payload must be an object array whose first element equals cryptoKey by
                // ordinal comparison. Otherwise the context's table is left unchanged.
                if ((objArray[0] is string) && (((string) objArray[0]) == cryptoKey))
                {
                    context.ig = (Hashtable) objArray[1];
                }
            }
        }

        private static Stream OpenLicenseUri(Uri uri)
        {
            Stream stream = null;
            PermissionSet set = new PermissionSet(PermissionState.Unrestricted);
            // All permissions are asserted for the read, and any failure, including an unreachable
            // URI, results in null.
            set.Assert();
            try
            {
                WebClient client = new WebClient();
                try
                {
                    stream = client.OpenRead(uri.ToString());
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                CodeAccessPermission.RevertAssert();
            }
            return stream;
        }

        /// <summary>
        /// Limits deserialization to core-library types: Hashtable, object[], string and
        /// non-generic comparer types. Any other type throws SerializationException, which aborts
        /// the whole Deserialize call.
        /// </summary>
        private sealed class LicenseBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if ((type != null) && (type.Assembly == typeof(object).Assembly)
                    && ((type == typeof(Hashtable)) || (type == typeof(object[])) || (type == typeof(string))
                        || IsKeyComparerType(type)))
                {
                    return type;
                }
                throw new SerializationException("Unexpected type in license resource: " + typeName);
            }

            private static bool IsKeyComparerType(Type type)
            {
                // Generic types are rejected even when they implement a comparer interface.
                if (type.IsGenericType)
                {
                    return false;
                }
                return typeof(StringComparer).IsAssignableFrom(type)
                    || (type == typeof(Comparer))
                    || (type == typeof(CaseInsensitiveComparer))
                    || (type == typeof(CaseInsensitiveHashCodeProvider));
            }
        }
    }
}
