/*
 * Read-only event data holding an integer error code and a text description, which start at 0 and
 * null.
 */
using System;
using sbx220w;
namespace nsoftware.SecureBlackbox {
  public class MailreaderErrorEventArgs : EventArgs {
    internal string Charset = null;
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }    
    internal string _Description = null;
    public string Description {
      get {
        return _Description;
      }
    }    
  }
}
