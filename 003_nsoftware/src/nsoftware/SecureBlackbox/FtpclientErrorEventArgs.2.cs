/*
 * Read-only event data pairing an integer error code with a description, both set through internal
 * fields within the assembly.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientErrorEventArgs : EventArgs
  {
    internal String Charset = null;
    internal int _ErrorCode = 0;
    public int ErrorCode
    {
      get { return _ErrorCode; }
    }
    internal String _Description = null;
    public String Description
    {
      get { return _Description; }
    }
  }
}
