/*
 * Read-only event data for a chain validation: a subject RDN plus integer result and detail codes,
 * set through internal fields; Charset has no public accessor.
 */
using System;
using sbx220w;
namespace nsoftware.SecureBlackbox {
  public class MailreaderChainValidatedEventArgs : EventArgs {
    internal string Charset = null;

    internal string _SubjectRDN = null;
    public string SubjectRDN {
      get {
        return _SubjectRDN;
      }
    }    
    internal int _ValidationResult = 0;
    public int ValidationResult {
      get {
        return _ValidationResult;
      }
    }    
    internal int _ValidationDetails = 0;
    public int ValidationDetails {
      get {
        return _ValidationDetails;
      }
    }    
  }
}
