/*
 * Provides a license provider for the CMS component and two read-only event-argument classes for
 * DSA error and progress data. At runtime the provider takes the saved license key from the
 * license context, wraps it in a license object and copies it onto the CMS instance's
 * RuntimeLicense. Otherwise it asks a key reader for a key and stores it in the context.
 */
using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

using System.ComponentModel;
using System.Windows.Forms;

namespace nsoftware.@async.IPWorksEncrypt {

internal sealed class CMSExtraValues : System.ComponentModel.LicenseProvider
{
  public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    System.ComponentModel.License license = null;
    if (context == null) {
      return null;
    }
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string savedLicenseKey = null;
      try {
        // Failures here are swallowed, so a missing key falls through to the key reader below.
        savedLicenseKey = context.GetSavedLicenseKey(type, null);
      }
      catch (Exception) {}
      if (savedLicenseKey != null) {
        // The key gets a trailing zero byte before default-encoding conversion; the instance must
        // be a CMS, or the cast throws.
        license = new XmlEncryption.LicenseFile(System.Text.Encoding.Default.GetBytes(savedLicenseKey + "\0"));
        CMS t = (CMS) instance;
        t.RuntimeLicense = savedLicenseKey;
      }
      if (license != null) {
        return license;
      }
    }
    // Reached at design time or when runtime finds no saved key; saving the key lets later runtime
    // lookups use the branch above.
    if (license == null) {
      string text = null;
      int num = 0;
      try {
        text = XmlEncryption.LicenseKeyReader.C(87, type, ref num);
      }
      catch (Exception) {}
      if (text != null) {
        context.SetSavedLicenseKey(type, text);
      }
    }
    return new XmlEncryption.LicenseFile((byte[])null);
  }
}

#region DSAErrorEventArgs

public class DSAErrorEventArgs : System.EventArgs {

  internal string Charset = null;

  /// <summary>
  /// Set inside the assembly before the event is raised; handlers can only read it through the
  /// property.
  /// </summary>
  internal int _ErrorCode = 0;
  /// <summary>Error code.</summary>
  public int ErrorCode {get{
  return _ErrorCode;
  }}

  internal string _Description = null;
  /// <summary>Warning or error description.</summary>
  public string Description {get{
  return _Description;
  }}

  /// <summary>Creates a new DSAErrorEventArgs.</summary>
  public DSAErrorEventArgs() : base() {}

}

#endregion

#region DSAProgressEventArgs

public class DSAProgressEventArgs : System.EventArgs {

  internal string Charset = null;

  internal long _BytesProcessed = 0L;
  /// <summary>Number of bytes processed so far.</summary>
  public long BytesProcessed {get{
  return _BytesProcessed;
  }}

  internal int _PercentProcessed = 0;
  /// <summary>Percentage of the data processed so far.</summary>
  public int PercentProcessed {get{
  return _PercentProcessed;
  }}

  /// <summary>Creates a new DSAProgressEventArgs.</summary>
  public DSAProgressEventArgs() : base() {}

}

#endregion
}
