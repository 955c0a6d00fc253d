/*
 * The license provider named on the Ping class. In runtime mode, a key saved in the license
 * context becomes a ComponentLicense from the key's bytes plus a trailing NUL and is copied into
 * Ping.RuntimeLicense. Otherwise it asks LicenseHelper for a runtime key, saves any key found into
 * the context, and returns a ComponentLicense built from null.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Security;
using nsoftware.IPWorks;
using CertificateTools;
namespace nsoftware.IPWorks {
internal class PingExtraValues : LicenseProvider {
  public override License GetLicense (LicenseContext context, Type type, object instance, bool allowExceptions) {
	ComponentLicense rtk_license = null;

 // A null context yields null instead of a license.
 if (context == null) return null;
 if (context.UsageMode == LicenseUsageMode.Runtime) {
   string strLicense = null;
   try { strLicense = context.GetSavedLicenseKey(type, null); }
   catch (Exception ){}
   if (strLicense != null) {
	  rtk_license = new ComponentLicense(System.Text.Encoding.Default.GetBytes(strLicense + "\0"));
	  ((Ping)instance).RuntimeLicense = strLicense;
	}
   if (rtk_license != null) return rtk_license;
 }

 if (rtk_license == null) {
   string strRTLicense = null;
   int n = 0;
   // A lookup exception is swallowed, leaving strRTLicense null so nothing is saved.
   try { strRTLicense = LicenseHelper.GetRuntimeLicense(44, type, ref n); }
   catch (Exception ){}
    if (strRTLicense != null) context.SetSavedLicenseKey(type, strRTLicense);
 }
 return new ComponentLicense(null);
}
} // class
} // namespace
