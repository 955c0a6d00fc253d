/*
 * Supplies TripleDES licenses through the .NET LicenseProvider mechanism. At runtime a key saved
 * in the context wins: it is stored on the instance and wrapped in the returned license. Otherwise
 * any key from LicenseKeys.C is saved to the context, and a license with null data is returned.
 */
using System;
using System.ComponentModel;
using System.Text;
using XmlEncryption;

namespace nsoftware.async.IPWorksEncrypt {
    sealed class TripleDESExtraValues : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, System.Type type, Object instance, bool allowExceptions)
        {
            XmlEncryption.LicenseData license = null;
            // A null context yields no license at all, unlike the fallback path.
            if (context == null) return null;
            if (context.UsageMode == LicenseUsageMode.Runtime) 
           {
                String rkey = null;
                try 
                    {
                      // Errors are swallowed, so a failed lookup falls through to the fallback.
                      rkey = context.GetSavedLicenseKey(type, null);
                    }
                catch(Exception) 
                    {
                    }
                if (rkey != null) 
                    {
                     // The key is encoded with the platform default encoding plus a trailing NUL
                     // byte.
                     license = new XmlEncryption.LicenseData(Encoding.Default.GetBytes(rkey + "\0"));
                     // Throws InvalidCastException if the instance is not a TripleDES.
                     TripleDES fch = (TripleDES) instance;
                     fch.RuntimeLicense = rkey;
                    }
                if (license != null)
                    return license;
            }
                
            if (license == null) 
            {
                String valstr = null;
                int inst = 0;
                try 
                    {
                    valstr = LicenseKeys.C(0x1d, type, ref inst);
                    }
                catch(Exception) 
                    {
                    }
                if (valstr != null)
                context.SetSavedLicenseKey(type,valstr);
            }
            return new XmlEncryption.LicenseData(null);
        }
    }
}
