namespace nsoftware.@async.IPWorks {
  using System;
  using static nsoftware.@async.IPWorks.ipworksbase;

  /// <summary>The event arguments for the DirList event of <see cref="Ftp"/>.</summary>
  public class FtpDirListEventArgs : EventArgs {
    /// <summary>The directory entry as sent by the server.</summary>
    /// <remarks>
    ///    This property provides access to the directory entry as sent by the remote
    ///    host.  Use it to obtain full information on all hosted files.
    /// </remarks>
    public string DirEntry {
      get { return _DirEntry; }
    }
    /// <summary>
    /// Holds the raw line; the parsed properties below are kept separately and are not recomputed
    /// from it.
    /// </summary>
    internal string _DirEntry = null;

    /// <summary>The name of the hosted file.</summary>
    /// <remarks>
    ///    This property indicates the name of the hosted file parsed from 
    ///    <see cref="DirEntry"/>.
    /// </remarks>
    public string FileName {
      get { return _FileName; }
    }
    /// <summary>
    /// Null until the component stores a parsed name, for example when no name could be read from
    /// the entry.
    /// </summary>
    internal string _FileName = null;

    /// <summary>Whether this is a directory or not.</summary>
    /// <remarks>
    ///    This property indicates whether this is a directory or not parsed from 
    ///    <see cref="DirEntry"/>.
    /// </remarks>
    public bool IsDir {
      get { return _IsDir; }
    }
    /// <summary>
    /// Defaults to false, so an entry whose type was never set reads as a file, not a folder.
    /// </summary>
    internal bool _IsDir = false;

    /// <summary>The size of the file in bytes.</summary>
    /// <remarks>
    ///    This property indicates the size of the file in bytes parsed from 
    ///    <see cref="DirEntry"/>.
    /// </remarks>
    public long FileSize {
      get { return _FileSize; }
    }
    /// <summary>
    /// A long, so sizes above 2 GB (past int.MaxValue, 2147483647) fit; stays 0 when unset.
    /// </summary>
    internal long _FileSize = 0L;

    /// <summary>The last modified time of the file.</summary>
    /// <remarks>
    ///    This property indicates the last modified time of the file parsed from 
    ///    <see cref="DirEntry"/>.
    /// </remarks>
    public string FileTime {
      get { return _FileTime; }
    }
    /// <summary>
    /// Kept as the text form rather than a DateTime, so callers must parse it themselves.
    /// </summary>
    internal string _FileTime = null;
    internal string Charset = null;

    public FtpDirListEventArgs() {
    }
  }
}
