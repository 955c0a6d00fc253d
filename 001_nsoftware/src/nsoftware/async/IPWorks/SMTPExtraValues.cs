/*
 * Supplies a license for a component through the .NET LicenseProvider mechanism. At runtime it
 * prefers a key already saved in the license context and copies that key onto the SMTP instance.
 * Otherwise it looks up a key and saves it into the context for later use.
 */
using System;
using System.Text;
using System.ComponentModel;

using nsoftware.IPWorks;

namespace nsoftware.async.IPWorks {
  internal class SMTPExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
  TlsHandshake.ProductLicense res = null;

  if (context == null) { return null; }
  if (context.UsageMode == LicenseUsageMode.Runtime) {
      string key = null;
  	  try {
  	  	key = context.GetSavedLicenseKey(type, null);
  	  } catch (Exception) { }
  	  if (key != null) {
  	    // The key is null-terminated before being turned into bytes with the system default
  	    // encoding.
  	    res = new TlsHandshake.ProductLicense(Encoding.Default.GetBytes(key + "\0"));
  	    ((SMTP) instance).RuntimeLicense = key;
  	  }
  	  if (res != null) { return res; }
  }
  if (res == null) {
  	string key = null;
  	int langid = 0;
  	try {
  	  key = TlsHandshake.LicenseHelper.FindLicenseKey(23, type, ref langid);
  	} catch (Exception) { }
  	if (key != null) {
      context.SetSavedLicenseKey(type, key);
    }
  }
  return new TlsHandshake.ProductLicense(null);
    }
  }
}
