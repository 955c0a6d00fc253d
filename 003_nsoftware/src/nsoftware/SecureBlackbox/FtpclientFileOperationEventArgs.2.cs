/*
 * Event data naming a file operation by integer code, with its remote and local paths. Handlers
 * may set two writable flags, Skip and Cancel.
 */
using System;
using System.Windows.Forms;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientFileOperationEventArgs : EventArgs
  {
    internal String Charset = null;
    internal int _Operation = 0;
    public int Operation
    {
      get { return _Operation; }
    }
    internal String _RemotePath = null;
    public String RemotePath
    {
      get { return _RemotePath; }
    }
    internal String _LocalPath = null;
    public String LocalPath
    {
      get { return _LocalPath; }
    }
    /// <summary>
    /// Both flags default to false.
    /// </summary>
    internal bool _Skip = false;
    public bool Skip
    {
      get { return _Skip; }
      set { _Skip = value; }
    }
    internal bool _Cancel = false;
    public bool Cancel
    {
      get { return _Cancel; }
      set { _Cancel = value; }
    }
  }
}
