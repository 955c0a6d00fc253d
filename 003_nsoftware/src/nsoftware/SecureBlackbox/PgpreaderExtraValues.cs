/*
 * Supplies licenses for Pgpreader through the .NET LicenseProvider mechanism. At runtime a saved
 * key becomes both the returned license and the instance's RuntimeLicense. Otherwise a key from
 * f.S is saved into the context, and a K built from null is returned.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;
    using System.Text;

	using sbx220w;

	internal sealed class PgpreaderExtraValues : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			int ecode = 0;
			sbx220w.K lic = null;
			if (context == null) return null;

			if (context.UsageMode == LicenseUsageMode.Runtime) {
				// A SecurityException while reading the saved key is swallowed and leaves key
				// null, so the code falls through to the f.S path.
				string key = null; try { key = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) { }
				if (key != null) {
					// The key is converted with the system default code page and ends with an
					// appended NUL character.
					lic = new sbx220w.K(System.Text.Encoding.Default.GetBytes(key + "\0"));
					((Pgpreader)instance).RuntimeLicense = key;
				};
				if (lic != null) return lic;
			}; 

			if (lic == null) {
			 string key = null; try { key = f.S(517, type, ref ecode); } catch  { }
			 if (key != null) context.SetSavedLicenseKey(type, key);
			}
			return new sbx220w.K(null);
		}
	}

}
