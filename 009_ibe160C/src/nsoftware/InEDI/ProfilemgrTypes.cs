using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;

namespace nsoftware.InEDI {
  /// <summary>Error raised by Profilemgr; carries the core error's code and text.</summary>
  public class InEDIProfilemgrException : InEDIException {
    internal InEDIProfilemgrException(InEDIException e) : base(e, e.Code, e.Message) {
    }
  }

  /// <summary>
  /// License provider for Profilemgr that first tries the key saved in the license context and
  /// otherwise fetches one at design time.
  /// </summary>
  sealed class ProfilemgrExtraValues : System.ComponentModel.LicenseProvider {
    public override License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
      int key = 0;
      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string s = null;
        try { s = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) { }
        if (s != null) {
          ((Profilemgr)instance).RuntimeLicense = s;
          return new ibe160C.Y(Encoding.Default.GetBytes(s + '\x00'));
        }
      }
      string saved = null;
      try { saved = ibe160C.n.E(99, type, ref key); } catch (Exception) { }
      if (saved != null) context.SetSavedLicenseKey(type, saved);
      return new ibe160C.Y(null);
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutProfilemgrTypeEditor : ibe160C.I {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      return be(99, context, provider, value);
    }
  }
}
