/*
 * Defines the event-argument classes for an asynchronous FTP component's events, each carrying one
 * event's data. Internal fields are filled in by code inside the assembly and exposed through
 * read-only properties; the one exception is Accept, which a handler can set. Every class passes a
 * cancellation token to its AsyncEventArgs base and holds a Charset, which is used only to turn
 * raw byte arrays into strings when they are read.
 */
using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.@async.IPWorks {
  public class FTPConnectionStatusEventArgs : AsyncEventArgs {
    /// <summary>
    /// Within these classes Charset is read only by the CertEncoded and Text getters, so here it
    /// affects no member of this event.
    /// </summary>
    internal string Charset;

    /// <summary>
    /// The token is handed to the AsyncEventArgs base unchanged, and that base handles it.
    /// </summary>
    public FTPConnectionStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
    internal string _ConnectionEvent;
    public string ConnectionEvent { get { return _ConnectionEvent; } }
    internal int _StatusCode;
    public int StatusCode { get { return _StatusCode; } }
    internal string _Description;
    public string Description { get { return _Description; } }
  }
  public class FTPDirListEventArgs : AsyncEventArgs {
    internal string Charset;

    public FTPDirListEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
    internal string _DirEntry;
    public string DirEntry { get { return _DirEntry; } }
    internal string _FileName;
    public string FileName { get { return _FileName; } }
    internal bool _IsDir;
    public bool IsDir { get { return _IsDir; } }
    internal long _FileSize;
    public long FileSize { get { return _FileSize; } }
    internal string _FileTime;
    public string FileTime { get { return _FileTime; } }
  }
  public class FTPEndTransferEventArgs : AsyncEventArgs {
    internal string Charset;

    public FTPEndTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
    internal int _Direction;
    public int Direction { get { return _Direction; } }
  }
  public class FTPErrorEventArgs : AsyncEventArgs {
    internal string Charset;

    public FTPErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
    internal int _ErrorCode;
    public int ErrorCode { get { return _ErrorCode; } }
    internal string _Description;
    public string Description { get { return _Description; } }
  }
  public class FTPPITrailEventArgs : AsyncEventArgs {
    internal string Charset;

    public FTPPITrailEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
    internal int _Direction;
    public int Direction { get { return _Direction; } }
    internal string _Message;
    public string Message { get { return _Message; } }
  }
  public class FTPSSLServerAuthenticationEventArgs : AsyncEventArgs {
    internal string Charset;

    public FTPSSLServerAuthenticationEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
    internal byte[] _CertEncodedB;
    /// <summary>
    /// The getter returns the array itself, not a copy, so a caller that changes its bytes also
    /// changes what CertEncoded decodes afterwards.
    /// </summary>
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    /// <summary>
    /// The string is decoded with DecodeText on each read and never cached, so it always matches
    /// the current contents of CertEncodedB and Charset.
    /// </summary>
    public string CertEncoded { get { return Common.TextCodec.DecodeText(CertEncodedB, Charset); } }
    internal string _CertSubject;
    public string CertSubject { get { return _CertSubject; } }
    internal string _CertIssuer;
    public string CertIssuer { get { return _CertIssuer; } }
    internal string _Status;
    public string Status { get { return _Status; } }
    internal bool _Accept;
    /// <summary>
    /// Accept is the only settable property in these classes. A handler's choice lands in _Accept,
    /// where internal code can read it back after the handler returns.
    /// </summary>
    public bool Accept { get { return _Accept; } set  { _Accept = value; } }
  }
  public class FTPSSLStatusEventArgs : AsyncEventArgs {
    internal string Charset;

    public FTPSSLStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
    internal string _Message;
    public string Message { get { return _Message; } }
  }
  public class FTPStartTransferEventArgs : AsyncEventArgs {
    internal string Charset;

    public FTPStartTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
    internal int _Direction;
    public int Direction { get { return _Direction; } }
  }
  public class FTPTransferEventArgs : AsyncEventArgs {
    internal string Charset;

    public FTPTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
    internal int _Direction;
    public int Direction { get { return _Direction; } }
    internal long _BytesTransferred;
    public long BytesTransferred { get { return _BytesTransferred; } }
    internal int _PercentDone;
    public int PercentDone { get { return _PercentDone; } }
    /// <summary>
    /// TextB holds the transferred bytes as they are. Like CertEncodedB, it hands out the same
    /// array reference.
    /// </summary>
    internal byte[] _TextB;
    public byte[] TextB { get { return _TextB; } }
    /// <summary>
    /// Text is decoded from TextB with Charset on every access, so reading it many times in a large
    /// transfer repeats the decoding each time.
    /// </summary>
    public string Text { get { return Common.TextCodec.DecodeText(TextB, Charset); } }
  }
}
