/*
 * Gives an Archivereader a license through the .NET LicenseProvider mechanism. At runtime, a key
 * saved in the context is copied onto the reader and wrapped in an sbx220w.K. Otherwise, any key
 * from sbx220w.f.S is saved into the context, and an sbx220w.K built from null is returned.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Text;

namespace nsoftware.SecureBlackbox {
	internal sealed class ArchivereaderExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			int status = 0;
			sbx220w.K license = null;
			if (context == null) {
				return null;
			}
			string key;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				key = null;
				try {
					key = context.GetSavedLicenseKey(type, null);
				} catch (SecurityException) {
				}
				if (key != null) {
					// A zero character is added to the end of the key before it is turned into
					// bytes with the default encoding.
					license = new sbx220w.K(Encoding.Default.GetBytes(key + "\0"));
					Archivereader reader = (Archivereader)instance;
					reader.RuntimeLicense = key;
				}
				if (license != null) {
					return license;
				}
			}
			if (license == null) {
				key = null;
				try {
					key = sbx220w.f.S(822, type, ref status);
				} catch (Exception) {
				}
				if (key != null) {
					context.SetSavedLicenseKey(type, key);
				}
			}
			return new sbx220w.K(null);
		}
	}
}
