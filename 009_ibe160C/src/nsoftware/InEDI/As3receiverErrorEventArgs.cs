/*
 * Read-only event data for an error: an integer code and its description, both set internally.
 */
namespace nsoftware.InEDI {
  using System;

  public class As3receiverErrorEventArgs : System.EventArgs {
    internal string Charset = null;

    public int ErrorCode {get {return _ErrorCode;}}
    internal int _ErrorCode = 0;

    public string Description {get {return _Description;}}
    internal string _Description = null;

  }
}
