/*
 * Supplies licenses to the CardDAV component through the .NET LicenseProvider mechanism. In
 * runtime mode a key saved in the license context is wrapped in a ProductLicense and copied to the
 * instance's RuntimeLicense. Otherwise a key found by LicenseHelper is saved into the context, and
 * a ProductLicense built from null is returned.
 */
#pragma warning disable CS1591, CS0168, CS0219, CS8019

using System;
using System.ComponentModel;
using System.Reflection.Emit;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using Common;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
    internal class CardDAVExtraValues : LicenseProvider {

        public override License GetLicense (LicenseContext context, Type type, object instance, bool allowExceptions) {
            ProductLicense lic = null;

            // With no context there is nothing to read or save, so no license is returned.
            if (context == null)
                return null;

            if (context.UsageMode == LicenseUsageMode.Runtime) {
                string key = null;
                try {
                    key = context.GetSavedLicenseKey (type, null);
                } catch (Exception _ex) {}

                if (key != null) {
                    // The key gets a trailing NUL before its bytes are taken with the system
                    // default encoding; the next line throws unless the instance is a CardDAV.
                    lic = new ProductLicense (Encoding.Default.GetBytes (key + "\0"));
                    ((CardDAV)instance).RuntimeLicense = key;
                }

                if (lic != null)
                    return lic;
            }

            if (lic == null) {
                string key = null;
                int rc = 0;

                try {
                    key = LicenseHelper.FindLicenseKey(99, type, ref rc);
                } catch (Exception ex) {}

                if (key != null)
                    context.SetSavedLicenseKey (type, key);
            }
            return new ProductLicense (null);
        }

    }
}
#pragma warning restore CS1591, CS0168, CS0219, CS8019
