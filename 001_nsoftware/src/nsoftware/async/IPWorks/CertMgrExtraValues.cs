/*
 * Supplies the license for CertMgr. At runtime it reuses a saved key and copies it onto the
 * CertMgr instance; otherwise it looks up a key through LicenseHelper, saves it in the context,
 * and returns a keyless license.
 */
using System;
using Common;
using System.ComponentModel;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
  internal class CertMgrExtraValues : LicenseProvider {
    public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      ProductLicense IPWorksLic = null;
      if(context == null) {
        return null;
      }
      
      if(context.UsageMode == LicenseUsageMode.Runtime) {
        string str = null;
        try {
         // Any exception here leaves str null, so control falls through to the LicenseHelper
         // lookup.
         str = context.GetSavedLicenseKey(type, null);
        } catch (Exception) {
        }
        if(str != null) {
          // The appended NUL terminates the key bytes. instance must be a CertMgr, or the next
          // cast throws.
          IPWorksLic = new ProductLicense(System.Text.Encoding.Default.GetBytes(str + "\0"));
          ((CertMgr)instance).RuntimeLicense = str;
        }
        
        if(IPWorksLic != null) {
          return IPWorksLic;
        }
      }
      if(IPWorksLic == null){
        string tmps;
        int reserved=0;
        try {
          tmps = LicenseHelper.GetLicenseKey(0x39, type, ref reserved);
        } catch (Exception) {
          tmps = null;
        }
        if(tmps != null) {
          context.SetSavedLicenseKey(type, tmps);
        }
      }
      return new ProductLicense(null);
    }
  }
}
