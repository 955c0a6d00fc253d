/*
 * Event data giving handlers one read-only file name, set internally within the assembly.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientListEntryEventArgs : EventArgs
  {
    internal String Charset = null;
    internal String _Filename = null;
    public String Filename
    {
      get { return _Filename; }
    }
  }
}
