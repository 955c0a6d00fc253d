// Public types of the Ftp component that the repository lacks: its event arguments, enums and
// directory listing.
using System;

namespace nsoftware.InEDI {
  public class FtpDirListEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string DirEntry { get { return _DirEntry; } }
    internal string _DirEntry;
    public string FileName { get { return _FileName; } }
    internal string _FileName;
    public bool IsDir { get { return _IsDir; } }
    internal bool _IsDir;
    public long FileSize { get { return _FileSize; } }
    internal long _FileSize;
    public string FileTime { get { return _FileTime; } }
    internal string _FileTime;
  }

  public class FtpEndTransferEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public int Direction { get { return _Direction; } }
    internal int _Direction;
  }

  public class FtpErrorEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode;
    public string Description { get { return _Description; } }
    internal string _Description;
  }

  public class FtpPITrailEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public int Direction { get { return _Direction; } }
    internal int _Direction;
    public string Message { get { return _Message; } }
    internal string _Message;
  }

  public class FtpSSLServerAuthenticationEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    internal byte[] _CertEncodedB;
    public string CertSubject { get { return _CertSubject; } }
    internal string _CertSubject;
    public string CertIssuer { get { return _CertIssuer; } }
    internal string _CertIssuer;
    public string Status { get { return _Status; } }
    internal string _Status;
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept;
  }

  public class FtpSSLStatusEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string Message { get { return _Message; } }
    internal string _Message;
  }

  public class FtpStartTransferEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public int Direction { get { return _Direction; } }
    internal int _Direction;
  }

  public class FtpTransferEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public int Direction { get { return _Direction; } }
    internal int _Direction;
    public long BytesTransferred { get { return _BytesTransferred; } }
    internal long _BytesTransferred;
    public int PercentDone { get { return _PercentDone; } }
    internal int _PercentDone;
    public byte[] TextB { get { return _TextB; } }
    internal byte[] _TextB;
  }

  /// <summary>Transfer modes of Ftp (engine value 0: the server's default type).</summary>
  public enum FtpTransferModes { tmDefault = 0 }

  /// <summary>SSL start modes of Ftp (the component's default raw value is 3).</summary>
  public enum FtpSSLStartModes { sslNone = 3 }

  /// <summary>An entry of the last directory listing; wraps the engine's entry.</summary>
  public sealed class DirEntry {
    private object obj;
    internal DirEntry(object obj) { this.obj = obj; }
    internal object Unwrap() { return obj; }
  }

  /// <summary>The last directory listing (a view over the engine's list).</summary>
  public sealed class DirEntryList : System.Collections.ObjectModel.Collection<DirEntry> {
    internal DirEntryList(ibe160C.EngineArrayList list, bool readOnly)
      : base(new EngineList<DirEntry>(list, readOnly, item => new DirEntry(item), entry => entry.Unwrap())) {
    }
  }
}
