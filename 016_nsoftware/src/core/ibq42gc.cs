/*
 * License context that finds a serialized license table for the running code and answers key
 * lookups from it. GetSavedLicenseKey builds contextTable once, on the first call, from the first
 * source that yields a table: the application's license file, the entry assembly's embedded
 * .licenses resource, or, with no entry assembly, the first loaded assembly that carries one.
 * LoadLicenseKeys fills the table only when the serialized data names the expected file. If
 * nothing matches, an empty table is cached so later calls return null without searching again.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.Permissions;
using System.Net;

namespace nsoftware.core {
	///
	/// The License class is an implementation of LicenseContext, the local context used
	/// when licensing a component class.
	///
	/// <remarks>Do not use.  This class is for licensing internal usage only.</remarks>
	///
	internal class ibq42gc : System.ComponentModel.LicenseContext {
			
		// shared context
		internal Hashtable contextTable = null;
		
		
		/// <summary>
		/// Retrieves a saved license decryption key for the specified type from this licenseContext instance.
		/// </summary>
		public override string GetSavedLicenseKey(Type type, Assembly resourceAssembly) {

			// Once contextTable is set it is never rebuilt, so license sources that appear after
			// the first lookup are not seen.
			if (contextTable == null) {
				Uri locationUri = null;
			
				// first, check if there is a .LIC file to load
				if (resourceAssembly == null) {
					// The license file is only considered when no resource assembly was given. It
					// is resolved against ApplicationBase, which is read under a temporary
					// unrestricted file permission assert that the finally block reverts.
					string licFile = AppDomain.CurrentDomain.SetupInformation.LicenseFile;
					string locationString = null;
					FileIOPermission p = new FileIOPermission(PermissionState.Unrestricted);
					p.Assert();
					try {
						locationString = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
					}
					finally {
						CodeAccessPermission.RevertAssert();
					}
					if (licFile != null && locationString != null) {
						locationUri = new Uri(new Uri(locationString), licFile);
					}
				}
			
				// next, see if we are a Component or Control, and load the DLL's licenses
				if (locationUri == null && resourceAssembly == null) {
					resourceAssembly = Assembly.GetEntryAssembly();
					if (resourceAssembly == null) {
						
						// we must be in a class library.  Loop through all the other
						// assemblies in the AppDomain and find a license compiled
						// into the dll.
						foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
							// Dynamic assemblies have no code base, and reading EscapedCodeBase on
							// them throws NotSupportedException.
							if (assembly is System.Reflection.Emit.AssemblyBuilder) {
								continue;
							}
							
							string dllName = new Uri(assembly.EscapedCodeBase,true).LocalPath;
							dllName = new FileInfo(dllName).Name;

							Stream s = assembly.GetManifestResourceStream(dllName + ".licenses");
							if (s == null) {
								// Falls back to a case-insensitive match on the resource name.
								s = FindResourceStream(assembly, dllName + ".licenses");
							}
							if (s != null) {
								LoadLicenseKeys(s, dllName.ToUpper(System.Globalization.CultureInfo.InvariantCulture), this);
								// Stops at the first assembly that has a .licenses resource, even
								// when its contents did not match and contextTable stayed null.
								break;
							}
						}
					}
					else {
						
						string dllName = new Uri(resourceAssembly.EscapedCodeBase, true).LocalPath;
						dllName = new FileInfo(dllName).Name;
						string dllKey = dllName + ".licenses";
						Stream s = resourceAssembly.GetManifestResourceStream(dllKey);

						// if we can't find it, try a case-insensitive search
						if (s == null) {
							string nameFound = null;
							CompareInfo cmp = CultureInfo.InvariantCulture.CompareInfo;
							foreach (string name in resourceAssembly.GetManifestResourceNames()) {
								if (cmp.Compare(name, dllKey, CompareOptions.IgnoreCase) == 0) {
									nameFound = name;
									break;
								}
							}
							if (nameFound != null) {
								s = resourceAssembly.GetManifestResourceStream(nameFound);
							}
						}
						if (s != null) {
							LoadLicenseKeys(s, dllName.ToUpper(System.Globalization.CultureInfo.InvariantCulture), this);
						}
					}
				}

				if (locationUri != null && contextTable == null) {
					Stream s = GetResourceStream(locationUri);
					if (s != null) {
						// get the current file name
						string[] ss = locationUri.Segments;
						string dllName = ss[ss.Length - 1];
						// The key is the file name without its extension, unlike the resource
						// cases, which use the full assembly file name; both are upper-cased with
						// the invariant culture to match the name stored in the data.
						string dllKey = dllName.Substring(0, dllName.LastIndexOf("."));
						LoadLicenseKeys(s, dllKey.ToUpper(System.Globalization.CultureInfo.InvariantCulture), this);
					}
				}
				
				// if there is still no table, then their were no .licenses files
				if (contextTable == null) {
					contextTable = new Hashtable();
				}
			}
			// Keys are assembly-qualified type names; a type with no entry returns null.
			return (string) contextTable[type.AssemblyQualifiedName];
		}
		
		// look for an internal resource, ignoring case
		private Stream FindResourceStream(Assembly resourceAssembly, string resourceName) {
			CompareInfo cmp = CultureInfo.InvariantCulture.CompareInfo;
			foreach (String name in resourceAssembly.GetManifestResourceNames()) {
				if (cmp.Compare(name, resourceName, CompareOptions.IgnoreCase) == 0) {
					resourceName = name;
					break;
				}
			}
			Stream s = resourceAssembly.GetManifestResourceStream(resourceName);

			return s;
		}

		// load the serialized table
		internal void LoadLicenseKeys(Stream stream, String resourceName, ibq42gc licenseContext) {
			// Expects an object[] whose element 0 is exactly the string resourceName and whose
			// element 1 is a Hashtable; any other shape leaves contextTable unchanged.
			IFormatter formatter = new BinaryFormatter();

			// Serialization permission is both restricted to and asserted for the Deserialize call
			// only, and the finally block reverts both even when it throws.
			new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).PermitOnly();
			new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).Assert();
			object obj;
			try {
				obj = formatter.Deserialize(stream);
			}
			finally {
				CodeAccessPermission.RevertAssert();
				CodeAccessPermission.RevertPermitOnly();
			}

			if (obj is object[]) {
				object[] objArray = (object[]) obj;
				if (objArray[0] is String && String.Equals((string)objArray[0], resourceName)){
					licenseContext.contextTable = (Hashtable)objArray[1];
				}
			}
		}

		// get the stream when we are a URI
		private static Stream GetResourceStream(Uri location) {
			// Returns null on any failure, because every exception from opening the stream is
			// caught.
			Stream s = null;

			PermissionSet ps = new PermissionSet(PermissionState.Unrestricted);
			ps.Assert();

			try {
				s = (new WebClient()).OpenRead(location.ToString());
			}
			catch (System.Exception) { }
			finally {
				CodeAccessPermission.RevertAssert();
			}

			return s;
		}
	}
}
