/*
 * Supplies licenses for CertMgr through the .NET LicenseManager. At runtime it first tries a key
 * saved in the license context, wraps it as a ValidatedLicense and also stores it on the CertMgr
 * instance. When there is no saved key, or outside runtime, it asks LicenseHelper.T for a key,
 * saves any result into the context, and returns an empty ValidatedLicense.
 */
using System;
using System.ComponentModel;
using System.Text;
using Records;

namespace nsoftware.DraviNix
{
    internal sealed class CertMgrExtraValues : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            License license = null;
            // A null context yields a null license, so nothing is read or saved.
            if(context == null)
                return null;
            if(context.UsageMode == LicenseUsageMode.Runtime)
            {
                var key = (string)null;
                try
                {
                    // Any failure while reading the saved key is swallowed and treated as no key.
                    key = context.GetSavedLicenseKey(type, null);
                }
                catch(Exception) {}
                if(key != null)
                {
                    // The key gets a trailing NUL before being turned into bytes with the system
                    // default encoding.
                    license = new ValidatedLicense(Encoding.Default.GetBytes(key + "\0"));
                    // The cast assumes the validated instance is a CertMgr; any other type throws
                    // InvalidCastException here.
                    var c = (CertMgr) instance;
                    c.RuntimeLicense = key;
                }
                if(license != null)
                        return license;
            }
            if(license == null)
            {
                string key = null;
                int lic_status = 0;
                try
                {
                    key = LicenseHelper.T(57, type, ref lic_status);
                }
                catch(Exception){}
                if(key != null)
                    context.SetSavedLicenseKey(type, key);
            }
            // Reached outside runtime or when no saved key was found; a key from LicenseHelper.T
            // is only saved, not wrapped.
            return new ValidatedLicense(null);
        }
    }
}
