/*
 * Reports an error as an integer code and a description string, both read-only, with internal
 * backing fields settable only within this assembly.
 */
namespace nsoftware.IPWorks {
  using System;
  using System.ComponentModel;
  using nsoftware.Async;
  public class CardDAVErrorEventArgs : EventArgs {

    internal int _ErrorCode;

    internal string _Description;

    public int ErrorCode { get { return _ErrorCode; } }

    public string Description { get { return _Description; } }

    internal string Charset;

    public CardDAVErrorEventArgs() {  }
  }
}
