/*
 * Supplies the license object for an Imapclient through the .NET LicenseProvider mechanism. At
 * runtime a saved key from the license context is wrapped in a K and copied onto the component.
 * Otherwise a built-in key from f.S is saved back into the context before an empty K is returned.
 */
using System;
using System.Text;
using System.ComponentModel;
using sbx220w;

namespace nsoftware.SecureBlackbox
{
  internal sealed class ImapclientExtraValues : LicenseProvider
  {
    public override System.ComponentModel.License GetLicense(LicenseContext context,
                                                             Type type, Object instance, bool allowExceptions)
    {
      int rt = 0;
      K lic = null;

      // Without a context there is nowhere to read or save a key, so null is returned.
      if (context == null)
        return null;

      // license the object
      if (context.UsageMode == LicenseUsageMode.Runtime)
      {
        // get the saved license key and validate it
        String rkey = null;

        // A SecurityException while reading the saved key is swallowed, which leaves rkey null so
        // the built-in path runs.
        try
        {
          rkey = (String)context.GetSavedLicenseKey(type, null);
        }
        catch (System.Security.SecurityException)
        {
        }

        if (rkey != null)
        {
          // The key gets a NUL terminator before conversion with the system default encoding.
          lic = new K(Encoding.Default.GetBytes(rkey + "\0"));

          // The instance must be an Imapclient, or this cast throws.
          Imapclient m = (Imapclient) instance;
          m.RuntimeLicense = rkey;
        }

        if (lic != null)
        {
          return lic;
        }
      }

      // get the built-in license
      if (lic == null)
      {
        String bkey = null;

        try
        {
          bkey = f.S(304, type, ref rt);
        }
        catch (Exception)
        {
        }

        if (bkey != null)
        {
          context.SetSavedLicenseKey(type, bkey);
        }
      }

      // This is reached whenever no saved runtime key was found, including at design time, whether
      // or not bkey was obtained.
      return new K(null);
    }
  }

}
