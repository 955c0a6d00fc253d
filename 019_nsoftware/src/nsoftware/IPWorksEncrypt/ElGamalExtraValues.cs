/*
 * Supplies the license for the ElGamal component. GetLicense returns the runtime key saved in the
 * license context when one exists, or otherwise derives a key under product code 43 and stores it
 * in the context; a null context yields null.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

namespace nsoftware.IPWorksEncrypt {
  internal sealed class ElGamalExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type,
      object instance, bool allowExceptions) {

      XmlEncryption.EmbeddedLicense license_wrapper_ = null;

      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key_ = null;
        try { key_ = context.GetSavedLicenseKey(type, null); }
        catch (Exception) { }
        if (key_ != null) {
          license_wrapper_ =
            (new XmlEncryption.EmbeddedLicense(Encoding.Default.GetBytes(key_ + "\0")));
          ElGamal runtime_component_ = ((ElGamal)instance);
          // Writing the saved key into RuntimeLicense lets the component's later RTKCheck and
          // LicenseInfo calls use it; instance must therefore be an ElGamal.
          runtime_component_.RuntimeLicense = key_;
        }
        if (license_wrapper_ != null) return license_wrapper_;
      }

      // An empty EmbeddedLicense is still returned after this, whether or not a key could be
      // derived and saved.
      if (license_wrapper_ == null) {
        string key_ = null;
        int diagnostics_ = 0;
        try { key_ = XmlEncryption.LicenseHelper.GetRuntimeKey(43, type, ref diagnostics_); }
        catch (Exception) { }
        if (key_ != null) context.SetSavedLicenseKey(type, key_);
      }

      return new XmlEncryption.EmbeddedLicense(null);
    }
  }

}
