using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.IPWorks {
  /// <summary>The Error event is fired in case of an error. In addition to the usual DNS error codes, you may also receive certain system error codes.</summary>
  public class IpinfoErrorEventArgs : EventArgs {
    internal String Charset = null;

    /// <summary>
    /// This is 0 until set internally, and Description stays null if no text was supplied.
    /// </summary>
    internal Int32 _ErrorCode = 0;
    /// <summary>The DNS error code.</summary>
    public Int32 ErrorCode {
      get { return _ErrorCode; }
    }

    internal String _Description = null;
    /// <summary>A text description of the DNS error.</summary>
    public String Description {
      get { return _Description; }
    }

  }
}
