using System;
using System.Text;
using System.ComponentModel;

namespace nsoftware.@async.IPWorksEncrypt {
  internal sealed class DpapiExtraValues : System.ComponentModel.LicenseProvider {
    /*
     * This method returns an instance of the License class to the caller.
     */
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type,
                                                             object instance, bool allowExceptions) {
      ipc220B.v complicense = null;

      if (context == null) {
        return null;
      } else {
        if (context.UsageMode == LicenseUsageMode.Runtime) {
          // Look up the cached design time license string.
          string licenseKey = null;
          try {
            // A SecurityException while reading the saved key is swallowed, leaving licenseKey
            // null so the code falls through to the design-time path.
            licenseKey = context.GetSavedLicenseKey(type, null);
          } catch (System.Security.SecurityException) {}          
          
          if (licenseKey != null) {
            // The key is passed as bytes with a trailing NUL terminator, encoded with the platform
            // default code page.
            complicense = new ipc220B.v(Encoding.Default.GetBytes(licenseKey + "\0"));
            // This cast assumes the instance being licensed is always a Dpapi; any other type
            // throws here.
            Dpapi obj = (Dpapi)instance;
            obj.RuntimeLicense = licenseKey;
          }

          if (complicense != null)
            return complicense;
        }

        // If we don't have a license, we're either in design time or a customized run time license does
        // not exist.  Either way, we'll return the internal design time license just in case.
        if (complicense == null) {

          string dtlString = null;
          int dp = 0;

          try {
            // Any exception from generating the key is ignored; a null result simply skips caching
            // it.
            dtlString = ipc220B.j.n(77, type, ref dp);
          } catch (Exception) {
          }

          if (dtlString != null)
            context.SetSavedLicenseKey(type, dtlString);
        }
        // Reached whenever no saved run-time key was found, and always returns a license built
        // from null.
        return new ipc220B.v(null);
      }
    }
  }

  public class DsaErrorEventArgs : System.EventArgs {
    
    internal string Charset = null;
    
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    internal int _ErrorCode = 0;
    
    public string Description {
      get { return _Description; }
    }
    internal string _Description = null;
    
    public DsaErrorEventArgs() {
    }
  }
  public class DsaProgressEventArgs : System.EventArgs {
    
    internal string Charset = null;
    
    public long BytesProcessed {
      get { return _BytesProcessed; }
    }
    internal long _BytesProcessed = 0;
    
    public int PercentProcessed {
      get { return _PercentProcessed; }
    }
    internal int _PercentProcessed = 0;
    
    public DsaProgressEventArgs() {
    }
  }
}
