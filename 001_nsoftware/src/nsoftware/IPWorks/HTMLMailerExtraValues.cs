/*
 * Supplies licenses for the HTMLMailer component through the .NET LicenseProvider mechanism. At
 * run time it reads the key saved in the license context, wraps it in a ComponentLicense and
 * copies it onto the HTMLMailer instance's RuntimeLicense. If there is no saved key, or the mode
 * is not run time, it asks LicenseHelper for a runtime key, saves that into the context and
 * returns a ComponentLicense built from null.
 */
using System;
using nsoftware.IPWorks;

// This class provides the extra values needed for the Runtime Key Checker License Provider to work.
namespace nsoftware.IPWorks
{
    internal class HTMLMailerExtraValues
    :
        System.ComponentModel.LicenseProvider
    {
      
        public override System.ComponentModel.License
        GetLicense(System.ComponentModel.LicenseContext context, Type type, Object instance, bool allowExceptions)
        {
          
            CertificateTools.ComponentLicense license = null;
            if (context == null)
                return null;

                if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
                {
         
                    string key = null;
             
                    try
                    {
               
                        // Any exception from the lookup is swallowed, so the code falls through to
                        // the runtime-key path below.
                        key = context.GetSavedLicenseKey(type, null);
                
                    }
                    catch { }

                    if (key != null)
                    {
              
                        // A zero byte is appended; with a single-byte default encoding, key "AB"
                        // becomes three bytes.
                        license = new CertificateTools.ComponentLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
                        
                        // The instance must be an HTMLMailer, or this cast throws.
                        HTMLMailer ctl = (HTMLMailer)instance;

                        ctl.RuntimeLicense = key;
             
                    }

                    if (license != null)
                        return license;
                }


                if (license == null)
                {

                    string rtkEN = null;
                    int permission = 0;
                    try
                    {
                        rtkEN = CertificateTools.LicenseHelper.GetRuntimeKey(42, type, ref permission);
                    }
                    catch { }
                    if (rtkEN !=null)
                    {
                        // Stored so that GetSavedLicenseKey can return it on a later run-time
                        // request.
                        context.SetSavedLicenseKey(type, rtkEN);     
                    }
                }
       
                license = new CertificateTools.ComponentLicense(null);
             
           

            return license;
        }
    }

}
