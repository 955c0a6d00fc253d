namespace nsoftware.SecureBlackbox {
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text;
using System.Security;
/// <summary>   Implements the Pop3client License Provider.  </summary>
internal sealed class Pop3clientExtraValues : LicenseProvider 
{
  /// <summary>   Gets the license.  </summary>
  /// <param name="context"> The context.       </param>
  /// <param name="type">    The type.          </param>
  /// <param name="instance">The instance.      </param>
  /// <param name="allowExceptions"> true to allow, false to suppress the exceptions.       </param>
  /// <returns>   The license. </returns>
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
  {
    int sbr = 0;
    sbx220w.K myLic = null;

    // Condition:No Context, we are done
    if (null == context) { return null; }

    if (context.UsageMode == LicenseUsageMode.Runtime) 
    {
      string licKey = null;

      try 
      { 
        // A SecurityException here leaves licKey null, so the design-time branch below runs.
        licKey = context.GetSavedLicenseKey(type, null); 
      }
      catch (SecurityException)
      { 
        // Condition:null license key, Calling Assembly not trusted.
      }
      
      if (null != licKey) 
      {
        // A trailing "\0" terminator is appended, and the bytes follow the machine's default code
        // page.
        myLic = new sbx220w.K(Encoding.Default.GetBytes(licKey + "\0"));
        // Throws InvalidCastException if instance is not a Pop3client.
        Pop3client ctl = (Pop3client)instance;
        ctl.RuntimeLicense = licKey;
      }
      if(null != myLic) 
      {
        return myLic;
      }
    }       
    // Always true at this point, since the runtime path has already returned whenever myLic was
    // set.
    if (null == myLic) 
    {
      // Condition:design-time, No Usage or No License found, We check for key, if key found we save it.
      string key = null;

      try
      {
        // Any failure while looking up the key is swallowed and leaves key null, so nothing is
        // saved.
        key = sbx220w.f.S(303, type, ref sbr);
      }
      catch (Exception) { }
      if (null != key) 
      {
        context.SetSavedLicenseKey(type, key);
      }
    }
    // Reached on every path without a saved runtime key, even when no key was found.
    return new sbx220w.K(null);
  }
}
}
