using System;
using System.ComponentModel;
using System.Text;
using Records;

namespace nsoftware.DraviNix {
  // Written from its caller (absent from the repo): MibBrowser's licence provider. It hands out a licence only for a key
  // that LicenseHelper gives, and LicenseHelper gives none.
  internal sealed class MibBrowserExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int status = 0;
      string key = LicenseHelper.T(85, type, ref status);
      return key == null ? null : new ValidatedLicense(Encoding.Default.GetBytes(key + "\0"));
    }
  }
}
