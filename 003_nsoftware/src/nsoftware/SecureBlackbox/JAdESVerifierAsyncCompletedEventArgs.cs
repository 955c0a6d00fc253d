/*
 * Carries a numeric error code and its text description to event handlers; both are set only
 * inside the assembly.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class JAdESVerifierAsyncCompletedEventArgs : EventArgs
{
  internal int _ErrorCode;
  internal String _Description;

  public int ErrorCode
  {
    get {
      return _ErrorCode;
    }
  }

  public String Description
  {
    get {
      return _Description;
    }
  }

}

}
