/*
 * Event data reporting the outcome of a file operation. It carries an integer code, remote and
 * local paths, an error code and a comment, all read-only, plus a writable Cancel flag that starts
 * false.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientFileOperationResultEventArgs : EventArgs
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
    /// Starts at 0 until assembly code sets it.
    /// </summary>
    internal int _ErrorCode = 0;
    public int ErrorCode
    {
      get { return _ErrorCode; }
    }
    internal String _Comment = null;
    public String Comment
    {
      get { return _Comment; }
    }
    internal bool _Cancel = false;
    public bool Cancel
    {
      get { return _Cancel; }
      set { _Cancel = value; }
    }
  }
}
