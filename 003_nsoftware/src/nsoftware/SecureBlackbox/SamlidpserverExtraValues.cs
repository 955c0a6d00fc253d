/*
 * Supplies a license object through the .NET LicenseProvider mechanism. At runtime it reads a key
 * saved in the license context, puts it on the Samlidpserver instance and returns it wrapped in
 * sbx220w.K. With no saved key, or at design time, it asks sbx220w.f.S for a key and saves any
 * result into the context for later runtime use.
 */
using System;
using System.Security;
using System.ComponentModel;
using System.ComponentModel.Design;
using sbx220w;
using System.Text;


namespace nsoftware.SecureBlackbox {
internal sealed class SamlidpserverExtraValues : LicenseProvider {
	public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {

#pragma warning disable 0219, 0168
		string s;
		int r = 0;
		sbx220w.K l = null;
#pragma warning restore 0219, 0168

        if (context == null)
            return null;

        if (context.UsageMode == LicenseUsageMode.Runtime) {
		    s = null;
		    
			try {
				s = context.GetSavedLicenseKey(type, null);
			}
			catch (SecurityException) { }
			
            if (s != null) {
                l = new sbx220w.K(Encoding.Default.GetBytes(s + "\0"));
                // If instance is null, the cast succeeds and the next line throws a
                // NullReferenceException; if it is another type, the cast throws
                // InvalidCastException.
                Samlidpserver c = (Samlidpserver) instance;
                c.RuntimeLicense = s;
            } 

            if (l != null)
                return l;
        }

        if (l == null) {
		    s = null;
		    
			try {
                s = sbx220w.f.S(803, type, ref r);
			} catch(Exception) { }

            if (s != null)
                context.SetSavedLicenseKey(type, s);
        }
        // Reached at design time or when no runtime key was saved; the returned object is built
        // with no key bytes.
        return new sbx220w.K(null);
    }
}
}
