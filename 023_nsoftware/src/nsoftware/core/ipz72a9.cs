using System;
using System.Reflection;
using System.Collections;
using System.Net;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;

using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.Permissions;




using nsoftware.core;
using nsoftware.core.j2cs;


//class to provides control component license context.
namespace nsoftware.core {
  class ipz72a9 : LicenseContext {
    /// <summary>
    /// Cached key table. It stays null until the first GetSavedLicenseKey call, which fills it from
    /// a matching source or sets an empty Hashtable, so loading runs once per instance.
    /// </summary>
    internal Hashtable jg;
    public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly) {
      if(jg == null) {
        Uri licenseUri = null;
        if(resourceAssembly == null) {
          String licenseFile = AppDomain.CurrentDomain.SetupInformation.LicenseFile;
          String applicationBase;
          // Reading ApplicationBase needs file path rights, so the assert lets partially trusted
          // callers get it. The finally removes the assert even if the read throws.
          FileIOPermission permission = new FileIOPermission(PermissionState.Unrestricted);
          permission.Assert();
          try {
            applicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
          }
          finally {
            FileIOPermission.RevertAssert();
          }
          if(licenseFile != null && applicationBase != null) {
            licenseUri = new Uri(new Uri(applicationBase), licenseFile);
          }
        }
        if(licenseUri == null && resourceAssembly == null) {
          resourceAssembly = Assembly.GetEntryAssembly();
          if(resourceAssembly == null) {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach(Assembly currentAssembly in assemblies) {
              // AssemblyBuilder instances are skipped because the resource name below is built
              // from the assembly's code base file path.
              if(currentAssembly is System.Reflection.Emit.AssemblyBuilder)
                continue; // skip assembly builders
              String NameSpace = new Uri(currentAssembly.EscapedCodeBase, true).LocalPath;      // local path of the assembly
              NameSpace = (new FileInfo(NameSpace)).Name;      // remove the directory, leaving the file name

              Stream source = currentAssembly.GetManifestResourceStream(NameSpace + ".licenses");
              if(source == null) {

                source = this.a(currentAssembly,NameSpace + ".licenses"); // try caseless search for resource
              }
              if(source != null) {
                // The expected tag is the assembly file name in invariant upper case, e.g.
                // "APP.EXE". The first assembly that has the resource ends the search even when
                // its tag does not match and jg stays null.
                a(source, NameSpace.ToUpper(System.Globalization.CultureInfo.InvariantCulture), this);
                break;
              }
            }
          } else {
            String NameSpace = new Uri(resourceAssembly.EscapedCodeBase, true).LocalPath;      // local path of the assembly
            NameSpace = (new FileInfo(NameSpace)).Name;      // remove the directory, leaving the file name
            String resourceName = NameSpace + ".licenses";
            Stream source = resourceAssembly.GetManifestResourceStream(resourceName);

            if(source == null) {
              // Look for a case-insensitive match within the resources
              String case_insensitive_name = null;
              CompareInfo comparer = System.Globalization.CultureInfo.InvariantCulture.CompareInfo;
              foreach(String name in resourceAssembly.GetManifestResourceNames()) {
                if(0 == comparer.Compare(name, resourceName, System.Globalization.CompareOptions.IgnoreCase)) {
                  case_insensitive_name = name;
                  break;
                }
              }
              if(case_insensitive_name != null) {
                source = resourceAssembly.GetManifestResourceStream(case_insensitive_name);
              }

            }
            if(source != null) {
              a(source, NameSpace.ToUpper(System.Globalization.CultureInfo.InvariantCulture), this);
            }
          }
        }
        if(licenseUri != null && jg == null) {
          Stream source = a(licenseUri);
          if(source != null) {
            // The tag is the last URI segment without its final extension. For example,
            // "app.exe.licenses" gives "APP.EXE".
            String[] array = licenseUri.Segments;
            String filename = array[array.Length - 1];
            String justFilename = filename.Substring(0, filename.LastIndexOf("."));
            a(source, justFilename.ToUpper(System.Globalization.CultureInfo.InvariantCulture), this);
          }
        }

        // When nothing matched, an empty table marks loading as done, so later calls go straight
        // to the lookup.
        if(jg == null) {
          jg = new Hashtable();
        }
      }
            // A type with no entry gets null from the Hashtable indexer.
            return (string)jg[type.AssemblyQualifiedName];
        }

    /// <summary>
    /// Uses the first resource name that matches case-insensitively under the invariant culture.
    /// With no match, the original name is opened, and GetManifestResourceStream returns null for
    /// it.
    /// </summary>
    private Stream a(Assembly assembly, string resourceName) {
      CompareInfo comparer = System.Globalization.CultureInfo.InvariantCulture.CompareInfo;
      foreach(String name in assembly.GetManifestResourceNames()) {
        if(0 == comparer.Compare(name, resourceName, System.Globalization.CompareOptions.IgnoreCase)) {
          resourceName = name;
          break;
        }
      }
      // ignore case in finding the resource name in the assembly
      Stream source = assembly.GetManifestResourceStream(resourceName);
      return source;
    }

    /// <summary>
    /// Expects a deserialized object array whose first element is the string tag and whose second
    /// is the key Hashtable. arg.jg is set only when the tag equals expectClass exactly; any other
    /// shape leaves it untouched.
    /// </summary>
    internal void a(Stream input, string expectClass, ipz72a9 arg) {
      IFormatter f = new BinaryFormatter();

      // we need this to deserialize. temporarily revert the sandbox and then reinstate it (it doesn't take hold again unless it's been permit-only)
      new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).PermitOnly();
      new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).Assert();
      Object deserialized;
      try {
        deserialized = f.Deserialize(input);
      }
      finally {
        // The assert is reverted first and the permit-only restriction second, so neither
        // stack-walk modifier outlives this call, even when deserialization throws.
        SecurityPermission.RevertAssert();
        SecurityPermission.RevertPermitOnly();
      }

      // With a matching tag, a second element that is not a Hashtable makes the cast throw
      // InvalidCastException.
      if(deserialized is object[]) {
        object[] items = (object[])deserialized;
        if(items[0] is String && ((String)items[0]) == expectClass) {
          arg.jg = (Hashtable)items[1];
        }
      }
    }

    /// <summary>
    /// Opens the URI through WebClient under a full-permission assert. Any failure, such as a
    /// missing file, is swallowed and yields null, so the caller ends up with an empty table.
    /// </summary>
    private static Stream a(Uri licenseUri) {
      Stream source = null;
      PermissionSet set = new PermissionSet(PermissionState.Unrestricted);
      set.Assert();
      try {
        try {
          source = (new WebClient()).OpenRead(licenseUri.ToString());
        }
        catch(Exception) {
        }
      }
      finally {
        PermissionSet.RevertAssert();
      }
      return source;
    }
  }

}
