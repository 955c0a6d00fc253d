/*
 * A LicenseProvider for OData instances. In runtime mode, a key already saved in the license
 * context becomes a ComponentLicense built from the key's bytes plus a trailing NUL, and the key
 * is copied into the instance's RuntimeLicense. Otherwise it asks LicenseHelper for a runtime key
 * and saves any key found into the context. In that case it returns a ComponentLicense built from
 * null.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Security;
using nsoftware.IPWorks;
using CertificateTools;
namespace nsoftware.IPWorks {
internal class ODataExtraValues : LicenseProvider {
  public override License GetLicense (LicenseContext context, Type type, object instance, bool allowExceptions) {
	ComponentLicense rtk_license = null;

 // With no context there is nothing to read or save, so null is returned at once.
 if (context == null) return null;
 if (context.UsageMode == LicenseUsageMode.Runtime) {
   string strLicense = null;
   try { strLicense = context.GetSavedLicenseKey(type, null); }
   catch (Exception ){}
   if (strLicense != null) {
	  rtk_license = new ComponentLicense(System.Text.Encoding.Default.GetBytes(strLicense + "\0"));
	  ((OData)instance).RuntimeLicense = strLicense;
	}
   if (rtk_license != null) return rtk_license;
 }

 if (rtk_license == null) {
   string strRTLicense = null;
   int n = 0;
   // Any exception from the lookup is dropped, and the missing key simply is not saved.
   try { strRTLicense = LicenseHelper.GetRuntimeLicense(81, type, ref n); }
   catch (Exception ){}
    if (strRTLicense != null) context.SetSavedLicenseKey(type, strRTLicense);
 }
 return new ComponentLicense(null);
}
} // class
} // namespace
