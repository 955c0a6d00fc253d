namespace nsoftware.@async.IPWorksEncrypt {
  using System;
  using System.ComponentModel;
  /// <summary>
  /// License provider for the Rc4 component: at runtime a saved key wins; otherwise licence info is
  /// looked up and stored for later runs.
  /// </summary>
  internal sealed class Rc4ExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      ipc220B.v result = null;
      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string savedLicense = null;
        // A security exception when reading the saved key is swallowed, so the lookup path below
        // is used instead.
        try {savedLicense = context.GetSavedLicenseKey(type, null);}
        catch(System.Security.SecurityException ) {}
        if (savedLicense != null) {
          // The key is passed with a trailing NUL character, encoded with the system default code
          // page.
          result = new ipc220B.v(System.Text.Encoding.Default.GetBytes(savedLicense + (char) 0));
          // Assumes the instance is an Rc4; any other type throws an InvalidCastException here.
          Rc4 ins = (Rc4) instance;
          ins.RuntimeLicense = savedLicense;
        }
        if (result != null) return result;
      }
      if (result == null) {
        string licInfo = null;
        int isEval = 0;
        // Any failure leaves licInfo null, so nothing is saved.
        try {licInfo = ipc220B.j.n(13, type, ref isEval);}
        catch(Exception ) {}
        if (licInfo != null) context.SetSavedLicenseKey(type, licInfo);
      }
      // Outside runtime, or with no saved key, a license built from null is returned even when the
      // lookup failed.
      return new ipc220B.v(null);
    }
  }
  /// <summary>Information about errors during encryption/decryption.</summary>
  ///<remarks>
  ///    Information about errors during encryption/decryption.<br><br>
  ///<b>ErrorEventArgs</b> contains:
  ///<ul>
  ///<li> the <b>ErrorCode</b> that was encountered
  ///<li> a textual <b>Description</b> of the error
  ///</ul>
  ///</remarks>
  public class RsaErrorEventArgs : EventArgs {
    internal string Charset = null;
    internal int _ErrorCode = 0;
    public int ErrorCode { get {return _ErrorCode;} }
    internal string _Description = null;
    public string Description { get {return _Description;} }
  } /* RsaErrorEventArgs */
  /// <summary>Report of encryption/decryption progress.</summary>
  ///<remarks>
  ///    Report of encryption/decryption progress.<br><br>
  ///<b>ProgressEventArgs</b> contains the following two parameters:
  ///<ul>
  ///<li> <b>BytesProcessed</b> - number of bytes encrypted/decrypted so far
  ///<li> <b>PercentProcessed</b> - percentage of total data encrypted/decrypted so far
  ///</ul><br>
  ///</remarks>
  public class RsaProgressEventArgs : EventArgs {
    internal string Charset = null;
    internal long _BytesProcessed = 0;
    public long BytesProcessed { get {return _BytesProcessed;} }
    internal int _PercentProcessed = 0;
    public int PercentProcessed { get {return _PercentProcessed;} }
  } /* RsaProgressEventArgs */
}
