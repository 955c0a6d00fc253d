/*
 * Supplies licenses for the Bzip2 control through the .NET component licensing model. At runtime
 * it reads the key saved in the license context, wraps it as a license and copies it onto the
 * control. Otherwise it looks up a key, saves it into the context, and returns a license built
 * with no key.
 */
using Archiving;

using System;
using System.ComponentModel;
using System.Text;
using System.Net.Security;
using System.Net.Sockets;
using System.Drawing.Design;
using System.Security.Cryptography.X509Certificates;

namespace nsoftware.RalnoLor {
internal sealed class Bzip2ExtraValues : LicenseProvider {

    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
				
        LicenseKeyLicense licInstance = null;
        if (context == null) return null;
                
        if (context.UsageMode == LicenseUsageMode.Runtime) {
                                    
            // Get the key we stashed away.
            string runtimeLicense = null;
            try {
                runtimeLicense = context.GetSavedLicenseKey(type, null);
            } catch (Exception) {}
            if (runtimeLicense != null) {
                // The key is encoded with the system default encoding, plus a trailing zero byte,
                // before being wrapped.
                byte[] licenseB = Encoding.Default.GetBytes(runtimeLicense + "\0");
                licInstance = new LicenseKeyLicense(licenseB);
                // The cast assumes the instance being licensed is a Bzip2 control.
                Bzip2 ctl = (Bzip2)instance;
                ctl.RuntimeLicense = runtimeLicense;
            }
				
            if (licInstance != null) return licInstance;
        }
			
        // Design time.
        if (licInstance == null) {
            string licenseKey = null;
            int lkOffset = 0;
            try {
                licenseKey = LicenseKeyLookup.s( 36,type, ref lkOffset);
            } catch (Exception) {}

            if (licenseKey != null) context.SetSavedLicenseKey(type, licenseKey);
        }
        
        return new LicenseKeyLicense(null);
			
    }  

}

}
