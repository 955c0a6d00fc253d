/*
 * Supplies CertMgr's component license: at runtime it wraps a saved key from the license context
 * and copies it onto the instance, otherwise it fetches a development-time key and saves it in the
 * context.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;

namespace nsoftware.@async.IPWorksEncrypt {
  internal sealed class CertMgrExtraValues : LicenseProvider {
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
    {
      License scrambleLicenseReturnValue = null;

      // Without a context no key can be read or saved, so no license is returned.
      if (context == null)
      {
        return null;
      }

      if (context.UsageMode == LicenseUsageMode.Runtime)
      {
        String runtimeKey = null;

        // A failed key lookup is swallowed and treated as no saved key.
        try
        {
          runtimeKey = context.GetSavedLicenseKey(type, null);
        }
        catch (System.Exception ex)
        {
        }

        if (runtimeKey != null)
        {
          scrambleLicenseReturnValue = new XmlEncryption.LicenseFile(Encoding.Default.GetBytes(runtimeKey + "\0"));
          
          // instance must be a CertMgr, or this cast throws.
          CertMgr tmp = (CertMgr)instance;
          tmp.RuntimeLicense = runtimeKey;
        }

        if (scrambleLicenseReturnValue != null)
        {
          return scrambleLicenseReturnValue;
        }
      }
      if (scrambleLicenseReturnValue == null)
      {
        //Look for development time license
        String licenseBag = null;
        int status = 0;

        try
        {
          licenseBag = XmlEncryption.LicenseKeyReader.LicenseHelp(57, type, ref status);
        }
        catch (System.Exception ex)
        {
        }

        if (licenseBag != null)
        {
          // Saves the key under this type so the context can return it through GetSavedLicenseKey.
          context.SetSavedLicenseKey(type, licenseBag);
        }
      }

      // Reached in design mode or when no runtime key was found, whether or not a development key
      // was saved.
      return new XmlEncryption.LicenseFile(null);
    }
  }
}
