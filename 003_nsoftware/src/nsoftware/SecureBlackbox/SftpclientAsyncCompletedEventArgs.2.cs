/*
 * Event data exposing an error code and description, readable publicly but settable only within
 * this assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class SftpclientAsyncCompletedEventArgs : System.EventArgs  {
    internal int _ErrorCode;
    public int ErrorCode { get { return _ErrorCode; } }
    internal string _Description;
    public string Description { get { return _Description; } }
    /// <summary>
    /// Fields start as 0 and null until assigned.
    /// </summary>
    public SftpclientAsyncCompletedEventArgs() { }
  }
}
