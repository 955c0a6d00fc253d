/*
 * Supplies licenses from a license context. At runtime it wraps the saved key in an NLicense and
 * returns it. When no key is saved and there is no entry assembly, it takes the key from
 * ipw50aq.a(true) instead. In any other case it saves a key from ipw50aq.a(true) into the context
 * and returns an NLicense with no key.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Reflection;
using System.Net.Sockets;

using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IPWorks {
internal class TCPProvider: LicenseProvider
{
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
  {
    NLicense license = null;
    if (context == null) {
      return license;
    }
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string savedkey = context.GetSavedLicenseKey(type, null);
      // Without an entry assembly, a missing saved key has to come from ipw50aq.a, and if that
      // also gives none, the call fails with an exception.
      if ((savedkey == null) && (Assembly.GetEntryAssembly() == null)) {
        savedkey = ipw50aq.a(true);
        if (savedkey == null) {
          string msg = "IP*Works! V5 (" + type + " component). Could not find a valid license for using the component on this system. For more information, or to get a trial license, please visit www.vendor.example or email support@vendor.example.";
          throw new Exception(msg);
        }
      }
      if (savedkey != null) {
        license = new NLicense { key = ipw50bm.c(ipw50v.a(savedkey + "\0")) };
      }
      ipw50aq.a(license);
      if (license != null) {
        return license;
      }
    }
    if (license == null) {
      string key = ipw50aq.a(true);
      if (key != null) {
        context.SetSavedLicenseKey(type, key);
      }
    }
    return new NLicense();
  }
}
}
