/*
 * Carries one directory-listing entry to handlers: the entry text, file name, directory flag, size
 * and time, all read-only and filled in through internal fields.
 */
namespace nsoftware.InEDI {
  using System;

  public class As3receiverDirListEventArgs : System.EventArgs {
    internal string Charset = null;

    public string DirEntry {get {return _DirEntry;}}
    internal string _DirEntry = null;

    public string FileName {get {return _FileName;}}
    internal string _FileName = null;

    public bool IsDir {get {return _IsDir;}}
    internal bool _IsDir = false;

    public long FileSize {get {return _FileSize;}}
    internal long _FileSize = 0;

    /// <summary>
    /// The time is handed over as a string and is not parsed here.
    /// </summary>
    public string FileTime {get {return _FileTime;}}
    internal string _FileTime = null;

  }
}
