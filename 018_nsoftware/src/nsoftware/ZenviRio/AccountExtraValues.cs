/*
 * Supplies licenses through the .NET component licensing model. At runtime, a saved key is wrapped
 * in a LicenseBlob and copied onto the Account instance. Otherwise, a key from
 * LicenseKeyGenerator.B is stored in the context, and a LicenseBlob built from null is returned.
 */
using System;
using System.ComponentModel;
using App.Transactions;

namespace nsoftware.ZenviRio
{
    internal sealed class AccountExtraValues : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            int linetag = 0;
            LicenseBlob lr = null;
            if (null == context)
                return null;
            if (context.UsageMode == LicenseUsageMode.Runtime)
            {
                string key = null;
                // A security exception leaves key null, so the generator path below runs instead.
                try
                {
                    key = context.GetSavedLicenseKey(type, null);
                }
                catch (System.Security.SecurityException) { }
                if (key != null)
                {
                    // The key gets a trailing NUL before being encoded with the system default
                    // encoding.
                    lr = new LicenseBlob((System.Text.Encoding.Default.GetBytes(key + "\0")));
                    // The instance must be an Account, or this cast throws.
                    Account l = (Account)instance;
                    l.RuntimeLicense = key;
                }
                if (lr != null)
                {
                    return lr;
                }
            }
            // Reached only when not at runtime or when no saved key was found.
            if (lr == null)
            {
                String key = null;
                try
                {
                    // Any exception from the generator is swallowed, so nothing is saved.
                    key = LicenseKeyGenerator.B(74, type, ref linetag);
                }
                catch (System.Exception) { }
                if (key != null)
                {
                    context.SetSavedLicenseKey(type, key);
                }
            }
            return new LicenseBlob(null);
        }
    }
}
