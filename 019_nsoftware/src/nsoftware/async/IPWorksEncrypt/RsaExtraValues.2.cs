/*
 * Supplies licenses for Rsa components through the .NET LicenseProvider mechanism. At run time it
 * reads a key saved in the context, stores it on the Rsa instance and returns it wrapped in
 * LicenseData. If no such key is found, or outside run time, it asks LicenseKeyReader.n for a key
 * and saves any result into the context.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Security;
namespace nsoftware.async.IPWorksEncrypt
{
    using LicenseData = ipc220B.v;
    using LicenseKeyReader = ipc220B.j;

    internal sealed class RsaExtraValues : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions)
        {
            LicenseData licenseProxy = null;
            // A null context yields no license rather than an exception.
            if (context == null)
                return null;

            if (context.UsageMode == LicenseUsageMode.Runtime)
            {
                string str = null;

                try
                {
                    // A SecurityException is swallowed, leaving str null so the lookup below runs
                    // instead.
                    str = context.GetSavedLicenseKey(type, null);
                }
                catch (SecurityException) { }


                if (str != null)
                {
                    // The key text is encoded with the default encoding plus a trailing NUL;
                    // instance must be an Rsa or the cast throws.
                    licenseProxy = new LicenseData(System.Text.Encoding.Default.GetBytes(str + "\0"));
                    ((Rsa)instance).RuntimeLicense = str;
                }
                if (licenseProxy != null)
                    return licenseProxy;
            }

            if (licenseProxy == null)
            {
                string licenseKey = null;
                int param = 0;

                try
                {
                    // Any exception here is swallowed, and the value written to param is never
                    // read.
                    licenseKey = LicenseKeyReader.n(17, type, ref param);
                }
                catch (System.Exception)
                {
                }

                if (licenseKey != null)
                    context.SetSavedLicenseKey(type, licenseKey);
            }
            // Reached whenever no saved run-time key was returned; the result wraps null.
            return new LicenseData(null);
        }
    }
}
