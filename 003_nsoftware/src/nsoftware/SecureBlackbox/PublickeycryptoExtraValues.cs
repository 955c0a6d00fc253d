/*
 * Acts as the .NET licensing hook for the Publickeycrypto component. At runtime it first tries a
 * key saved in the licensing context, passing that key to the instance and wrapping it as the
 * result. Failing that, or outside runtime, it looks up a key locally and stores it in the
 * context.
 */
namespace nsoftware.SecureBlackbox {
    using System;
    using System.Text;
    using System.Security;
    using System.Drawing.Design;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Windows.Forms.Design;

    internal sealed class PublickeycryptoExtraValues: LicenseProvider {
      public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
        int errorCode = 0;
        nsoftware.SecureBlackbox.sbx220w.K runtimeLicense = null;

        if (null == context)
          return null;

        if (context.UsageMode == LicenseUsageMode.Runtime) {
          string contextLicense = null;
          try {
            // A SecurityException while reading the saved key is swallowed, so the lookup falls
            // through to the local path.
            contextLicense = context.GetSavedLicenseKey(type, null);
          } catch (System.Security.SecurityException) { }
          if (null != contextLicense) {
            // The key gets a trailing zero character before being turned into bytes.
            runtimeLicense = new nsoftware.SecureBlackbox.sbx220w.K(Encoding.Default.GetBytes(contextLicense + "\u0000"));
            ((nsoftware.SecureBlackbox.Publickeycrypto)instance).RuntimeLicense = contextLicense;
          }
          if (runtimeLicense != null) { return runtimeLicense; }
        }

        if (runtimeLicense == null)  {
          string localLicense = null;
          try {
            localLicense = nsoftware.SecureBlackbox.sbx220w.f.S(405, type, ref errorCode);
          } catch (System.Exception) { }
          if (null != localLicense) {
            // Saving the key lets a later runtime GetSavedLicenseKey call find it.
            context.SetSavedLicenseKey(type, localLicense);
          }
        }
            // The result is built with null here, whatever the local lookup returned.
            return new nsoftware.SecureBlackbox.sbx220w.K(null);
      }
    }
  }
