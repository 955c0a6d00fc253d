/*
 * Holds an error code and a description. Both are read-only from outside, because only code inside
 * the assembly can assign their internal backing fields.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  public class XMLVerifierErrorEventArgs : EventArgs {
    internal string Charset;

    internal int _ErrorCode;
    public int ErrorCode{
      get { return _ErrorCode; }
    }

    internal string _Description;
    public string Description{
      get { return _Description; }
    }
    public XMLVerifierErrorEventArgs() {}
  }
}
