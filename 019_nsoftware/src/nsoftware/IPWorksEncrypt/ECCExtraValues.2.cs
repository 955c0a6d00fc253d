/*
 * Supplies the license for the ECC component: given a context, GetLicense first looks for a saved
 * runtime key, and otherwise asks the helper for a key under product code 15. When a null context
 * is passed it returns null.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

namespace nsoftware.IPWorksEncrypt {
  internal sealed class ECCExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type,
      object instance, bool allowExceptions) {

      XmlEncryption.EmbeddedLicense license_wrapper_ = null;

      if (context == null) return null;
      // At runtime a saved key is both wrapped in the returned license, with a trailing NUL
      // appended before the bytes are taken, and pushed into the component's RuntimeLicense
      // property, so instance must be an ECC.
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key_ = null;
        try { key_ = context.GetSavedLicenseKey(type, null); }
        catch (Exception) { }
        if (key_ != null) {
          license_wrapper_ =
            (new XmlEncryption.EmbeddedLicense(Encoding.Default.GetBytes(key_ + "\0")));
          ECC runtime_component_ = ((ECC)instance);
          runtime_component_.RuntimeLicense = key_;
        }
        if (license_wrapper_ != null) return license_wrapper_;
      }

      // Reached at design time, or at runtime when no key was saved; any derived key is stored in
      // the context and an empty EmbeddedLicense is returned either way.
      if (license_wrapper_ == null) {
        string key_ = null;
        int diagnostics_ = 0;
        try { key_ = XmlEncryption.LicenseHelper.GetRuntimeKey(15, type, ref diagnostics_); }
        catch (Exception) { }
        if (key_ != null) context.SetSavedLicenseKey(type, key_);
      }

      return new XmlEncryption.EmbeddedLicense(null);
    }
  }

}
