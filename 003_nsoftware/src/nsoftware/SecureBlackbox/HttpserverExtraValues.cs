/*
 * Builds a license for the Httpserver component. At run time it first tries a key saved in the
 * licensing context; when one is found, it wraps the key in a license and copies it onto the
 * component. Otherwise it looks a key up another way and saves it into the context, then returns a
 * license built from null.
 */
namespace nsoftware.SecureBlackbox
{

    using System;
    using System.ComponentModel;
    using System.Security;

    internal sealed class HttpserverExtraValues : LicenseProvider 
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) 
        { 
		
              
            int iError = 0;
            License license = null; 

            // With no context there is nothing to query, so a null license is returned rather than
            // an exception thrown.
            if (context == null) 
                return null;

            if (context.UsageMode == LicenseUsageMode.Runtime)
            {
                String savedkey = null;

			    //Try the context locator first
                try {
                    // A SecurityException here is swallowed and leaves savedkey null, so the
                    // fallback lookup below runs instead.
                    savedkey = context.GetSavedLicenseKey(type, null);
                }
                catch (SecurityException) {}
                
                if (savedkey != null) 
                {
				    // The key is encoded with the platform default encoding and a trailing NUL
				    // byte is appended. The cast on the next line throws if instance is not an
				    // Httpserver.
				    license = new sbx220w.K(System.Text.Encoding.Default.GetBytes(savedkey + '\0'));
                    Httpserver ctl = (Httpserver) instance;
                    ctl.RuntimeLicense = savedkey;
                }

			    if (license != null) 
                    return license;
            }	

            if (license == null)
            {
                String savedkey = null;
                          
                try
                {
                    savedkey = sbx220w.f.S (602, type, ref iError);
                }
                catch (System.Exception) {}

                 if (savedkey != null) {
                        context.SetSavedLicenseKey(type, savedkey);
                    }
            }
            return new sbx220w.K(null); 
        } 
    }
}
