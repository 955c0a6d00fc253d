/*
 * Supplies license data for ECC components: at runtime it reads the saved key, hands it to the
 * instance and returns it as license data; if none is found, it asks LicenseKeys.C for a key,
 * saves it into the context and returns empty data.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.ComponentModel;
using XmlEncryption;

namespace nsoftware.@async.IPWorksEncrypt {
internal sealed class ECCExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions){
    LicenseData l = null;
    if ((context == null)) {
      return null;
    }
    if ((context.UsageMode == LicenseUsageMode.Runtime)) {
      string d = null;
      try {
        d = context.GetSavedLicenseKey(type, null);
      } catch (Exception)
        {}
      
      if ((d != null)) {
        // The key is NUL-terminated before encoding with the system default encoding.
        l = new LicenseData(Encoding.Default.GetBytes((d + ((string)('\0' + ""))))); 
        // The cast throws if the instance is not an ECC.
        ECC f = (ECC)(instance);
        f.RuntimeLicense = d;
      }
      if ((l != null)) {
        return l;
      }
    }
    if ((l == null)) {
      string d = null;
      int i = 0;
      try {
        d = LicenseKeys.C(15, type, ref i);
      } catch (Exception)
        {}
      
      if ((d != null)) {
        context.SetSavedLicenseKey(type, d);
      }
    }
    return new LicenseData(null);
  }
  }
}
