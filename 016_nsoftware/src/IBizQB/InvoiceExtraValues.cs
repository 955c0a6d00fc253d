/*
 * Supplies licenses for a component. At runtime it builds one from the saved key, or from a
 * fetched key when there is no entry assembly. Otherwise it fetches a key, saves it in the context
 * and returns a license built from null. A null context yields null.
 */
using nsoftware.core.j2cs;
using System;
using System.ComponentModel;
using System.Reflection;
using nsoftware.core;
using System.Runtime;
using System.Drawing.Design;
using System.Windows.Forms;


namespace nsoftware.IBizQB {
  internal class InvoiceExtraValues: LicenseProvider {
     public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    int errorCode = 0;
    ibq42z license = null;
    
    if (context != null)
    {
      if (context.UsageMode == LicenseUsageMode.Runtime)
      {
        string key = context.GetSavedLicenseKey(type, null);
        if (key == null && Assembly.GetEntryAssembly() == null) key = ibq42ba.a(38, type, ref errorCode);
        if (key != null) license = new ibq42z((ibq42bt.c(ibq42d.a(key + ((char) 0)))));
          // Runs whether or not a license was built, because the if above guards only the
          // constructor call.
          ibq42ba.a(38, type, license);

        if (license != null) return license;
      }
      if (license == null)
      {
        String extraInfo = null;
        try {
          extraInfo = ibq42ba.a(38, type, ref errorCode);
        } catch (Exception) {}
        // A null key is not saved, so the saved key for this type stays as it was.
        if (extraInfo != null) context.SetSavedLicenseKey(type, extraInfo);
      }
      return new ibq42z(null);
    }
    return null;
    }
  }
}
