/*
 * Supplies the license for a Blowfish instance. At runtime, a key saved in the context is wrapped
 * in a LicenseFile and copied onto the instance. Otherwise, a key read through LicenseKeyReader is
 * saved into the context.
 */
namespace nsoftware.async.IPWorksEncrypt {
using System;
using System.ComponentModel;
using System.Windows.Forms;

internal sealed class BlowfishExtraValues:LicenseProvider
{
  public override System.ComponentModel.License  GetLicense(LicenseContext context, Type type, object instance, Boolean allowExceptions)
  {
  LicenseFile licenses = null;

  if (context == null) { 
    return null; 
  } 

  if (context.UsageMode == LicenseUsageMode.Runtime)
  {
    string key = null; 
    try { key = context.GetSavedLicenseKey(type, null); } 
    catch (Exception) { } 
    if (key != null)
    {
    licenses = new LicenseFile(System.Text.Encoding.Default.GetBytes(key+"\0"));
    Blowfish x = (Blowfish)instance;
    x.RuntimeLicense = key;
    }

    if (licenses != null) return licenses;
  }

  if (licenses == null)
  {
    string key = null; int nErrorCode=0;
    try { key=LicenseKeyReader.RegGet(35, type, ref nErrorCode); } 
    catch(Exception) { }
    if (key != null) context.SetSavedLicenseKey(type, key);
  }

  // Reached only when no runtime key was found; the LicenseFile is built from null.
  return new LicenseFile(null);
  }
}
}
