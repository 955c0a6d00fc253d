using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;

using MibParsing;

namespace nsoftware.IPWorksSSNMP {
sealed class SnmpagentExtraValues : LicenseProvider {
public override License GetLicense (LicenseContext context, Type type, object instance, bool allowExceptions)
  {
    int lastError = 0;
    ByteLicense key = null;

    if(context == null)
      return null;

    if(context.UsageMode == LicenseUsageMode.Runtime) {
      String licenseKey = null;
      try {
        licenseKey = context.GetSavedLicenseKey(type, null);
      } catch (System.Security.SecurityException) {
      } catch (UriFormatException) {
      }

      if (licenseKey != null) {
        key = new ByteLicense (System.Text.Encoding.Default.GetBytes (licenseKey + '\0'));

        Snmpagent svr = (Snmpagent)instance;
        svr.RuntimeLicense = licenseKey;
      }

      if (key != null)
        return key;
    }

    if (key == null) {
      String MachKey = null;
      try {
        MachKey = LicenseHelper.L (65, type, ref lastError);
      } catch(System.Exception) {}
      if (MachKey != null)
        context.SetSavedLicenseKey(type, MachKey);
    }

    return new ByteLicense (null);
  }
}

#if !LITE
[System.Runtime.InteropServices.ComVisible(false)]
#endif
public class AboutSnmpagentTypeEditor : TypeEditorBase
{
  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
  {
    return c (65, context, provider, value);
  }
}

} // namespace
