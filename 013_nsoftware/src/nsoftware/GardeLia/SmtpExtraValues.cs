/*
 * Supplies licenses for the Smtp component to the .NET component licensing system. At runtime it
 * first reuses a key already saved in the license context. Otherwise it asks LicenseHelper2 for a
 * key and saves any key it gets back into the context.
 */
namespace nsoftware.GardeLia {
    using System;
    using System.ComponentModel;
    using System.Security;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using FtpClient;
    #pragma warning disable 1591
    sealed class SmtpExtraValues : LicenseProvider {
      public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
         ProductLicense license = null;
         // A null context gives back no license rather than throwing.
         if (context == null)
            return null;
         if (context.UsageMode == LicenseUsageMode.Runtime) {
            string savedKey = null;
            try {
               savedKey = context.GetSavedLicenseKey(type, null);
            }
            catch (SecurityException) {
            }
            if (savedKey != null) {
               // The key gets a NUL terminator appended and is encoded with the system default
               // code page before ProductLicense receives it.
               license = new ProductLicense(Encoding.Default.GetBytes(savedKey + "\0"));
               // The instance must be an Smtp, which also receives the raw key string as its
               // RuntimeLicense.
               Smtp ctl = (Smtp) instance;
               ctl.RuntimeLicense = savedKey;
            }
            if (license != null)
               return license;
         }
         if (license == null) {
            string licenseKey = null;
            int status = 0;
            try {
               licenseKey = LicenseHelper2.d(23, type, ref status);
            }
            catch (Exception) {            
            }
            if (licenseKey != null)
               context.SetSavedLicenseKey(type, licenseKey);
         }
         // This path returns a license built from null, whether or not a key was found and saved.
         return new ProductLicense(null);
      }
    }
}
