using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.@async.IPWorks {
  internal class FileMailerExtraValues : LicenseProvider{
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      TlsHandshake.ProductLicense license = null;
      // A null context yields no license at all, while every other path returns one.
      if (context == null) {
        return null;
      }
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        try {
          // Any failure reading the saved key is swallowed and leaves key null, so a runtime call
          // without a stored key falls through to the lookup below.
          key = context.GetSavedLicenseKey(type, null);
        }
        catch (System.Exception){
        }
        if (key != null) {
          // The saved key gets a trailing NUL and is turned into bytes with the system default
          // encoding before building the license. The instance must be a FileMailer, or the cast
          // throws.
          license = new TlsHandshake.ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
          ((FileMailer)instance).RuntimeLicense = key;
        }
        
        if (license != null) {
          return license;
        }
  
      }
      if (license == null) {
        string privateLicKey = null;
        int siteIndex = 0;
        try {
          // A failed lookup also leaves the key null, and then nothing is saved.
          privateLicKey = TlsHandshake.LicenseHelper._dqh(41, type, ref siteIndex);
        }
        catch (System.Exception){
        }
        if (privateLicKey != null) {
          // Saving the key in the context lets a later runtime call read it back through
          // GetSavedLicenseKey.
          context.SetSavedLicenseKey(type, privateLicKey);
        }
  
      }
      
      // Reached at design time or when no runtime key was found. The license holds no key bytes,
      // even if a key was just saved.
      return new TlsHandshake.ProductLicense(null);
    }    
  }
  public class FTPConnectionStatusEventArgs : AsyncEventArgs {
    internal string Charset;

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
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    /// <summary>
    /// Decoded from the raw bytes on each read, using this event's Charset.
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
    /// The only writable member of this event, so it is how a handler passes its decision on the
    /// certificate back.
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
    internal byte[] _TextB;
    public byte[] TextB { get { return _TextB; } }
    /// <summary>
    /// Decoded from TextB on every access, using this event's Charset.
    /// </summary>
    public string Text { get { return Common.TextCodec.DecodeText(TextB, Charset); } }
  }
}
