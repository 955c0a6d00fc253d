/*
 * Event data with an error code and description; fields are set within the assembly, and
 * properties only read them.
 */
namespace nsoftware.SecureBlackbox {
using System;

#region SAMLIdPServerAsyncCompletedEventArgs
public class SAMLIdPServerAsyncCompletedEventArgs : EventArgs {

  internal int _ErrorCode;
  internal String _Description;

  public int ErrorCode { get {
      return _ErrorCode; } }

  public String Description { get {
      return _Description; } }
}
#endregion
}
