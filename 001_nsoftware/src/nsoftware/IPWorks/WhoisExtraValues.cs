using System.ComponentModel;
using System.Text;
using norviNor;

namespace nsoftware.IPWorks {
  // This class provides validation of key, runtime license or redistribution.
  internal sealed class WhoisExtraValues: LicenseProvider {

    #region LicenseProvider overrides

    /// <summary>
    /// Mirrors WebuploadExtraValues, using product code 53 and the Whois type.
    /// </summary>
    public override License GetLicense(LicenseContext context, System.Type type, object instance,
      bool allowExceptions)
    {
      // This function checks for a runtime license or a development license and returns an
      // appropriate license object.

      XTf lic = null;
      // Without a context there is nowhere to read or save a key, so no license object is
      // produced.
      if (context == null) return null;

      // First, attempt to get a runtime key.
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string savedkey = null;
        try {
          // Only security exceptions are caught, so a restricted host falls through to the
          // design-time search.
          savedkey = context.GetSavedLicenseKey(type, null);
        } catch (System.Security.SecurityException) { }
        if (savedkey != null) {
          lic = new XTf(System.Text.Encoding.Default.GetBytes(savedkey + "\0"));
          // Now set the runtime license in the control.
          Whois c = (Whois)instance;
          // Copying the saved key into the component means its later RTKCheck verifies that key.
          c.RuntimeLicense = savedkey;
        }
        // If we found a valid runtime key, return the license object.
        if (lic != null) return lic;
      }

      // Search for the design time license if no valid runtime key was found.
      if (lic == null) {
        string sKey = null;
        int keyStatus = 0;
        try {
          // Design time key search.
          sKey = XTi.P(53, type, ref keyStatus);
        } catch (System.Exception) {
          // Possibly caused by reflection permission demand
          // (not available in medium trust).
        }
        // A key found at design time is saved into the context so that a later runtime lookup can
        // read it back.
        if (sKey != null)
          context.SetSavedLicenseKey(type, sKey);
      }
      // Reached when no runtime key was found. The object is built with no key bytes.
      return new XTf(null);
    }

    #endregion

  }
}
