/*
 * Supplies licenses through the .NET LicenseProvider hook. At runtime it reads the key saved in
 * the license context, wraps it with a trailing NUL, and copies it to the Wsclient instance.
 * Otherwise it saves any non-null result of LicenseHelper2.d back into the context.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Security.Permissions;
using FtpClient;

namespace nsoftware.GardeLia {
   internal sealed class WsclientExtraValues : LicenseProvider {
      public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
         ProductLicense license = null;
         if (context == null)
            return license;
         if (context.UsageMode == LicenseUsageMode.Runtime) {
            string key = null;
            // A SecurityException here leaves key null, so control falls through to the lookup
            // below.
            try {
               key = context.GetSavedLicenseKey(type, null);
            }
            catch (System.Security.SecurityException) {}

            if (key != null) {
               license = new ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
               Wsclient c = (Wsclient)instance;
               c.RuntimeLicense = key;
            }

            if (license != null)
               return license;
         }

         if (license == null) {
            string key = null;
            int ret_code = 0;
            try {
               key = LicenseHelper2.d(20, type, ref ret_code);
            }
            catch (System.Exception) {}

            if (key != null)
               context.SetSavedLicenseKey(type, key);
         }
         // This is reached only when no saved runtime key was found, and the returned license
         // carries no key bytes.
         return new ProductLicense(null);
      }
   }
}

#pragma warning restore 1591
