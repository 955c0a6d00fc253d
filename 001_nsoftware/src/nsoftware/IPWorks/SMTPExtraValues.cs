/*
 * Supplies licenses for SMTP instances through the component-model license system. At runtime it
 * first reads a key saved in the license context. If one is found, it wraps the key in a license
 * and also stores it on the SMTP instance. Otherwise, or outside runtime, it asks LicenseHelper
 * for a key, saves any result in the context, and returns a license built without key data.
 */
using System;
using System.ComponentModel;
using System.Reflection.Emit;
using nsoftware.IPWorks;
using CertificateTools;

namespace nsoftware.IPWorks
{
    internal class SMTPExtraValues:LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            ComponentLicense license = null;

            // Without a context nothing can be read or saved, so no license is returned.
            if (context == null) return null;

            if (context.UsageMode == LicenseUsageMode.Runtime)
            {
                string res = null;

                try
                {
                    res = context.GetSavedLicenseKey(type, null);

                }
                catch (Exception)
                {}
                if (res != null)
                {
                    // The key is passed as default-encoded bytes with a zero byte appended, so a
                    // two-character key becomes three bytes.
                    license = new ComponentLicense(System.Text.Encoding.Default.GetBytes(res + '\0'));
                    (((SMTP)instance)).RuntimeLicense = res;
                }
                if (license != null) return license;
            }

            if (license == null)
            {
                string key = null;

                int status = 0;
                try
                {
                    key = LicenseHelper.GetLicenseKey(23, type, ref status);
                }
                catch (Exception)
                {}

                if (key != null) context.SetSavedLicenseKey(type, key);
            }

            return new ComponentLicense(null);
        }
    }
}
