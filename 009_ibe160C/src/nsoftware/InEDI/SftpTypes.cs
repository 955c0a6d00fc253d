using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;

namespace nsoftware.InEDI {
  public class SftpConnectedEventArgs : EventArgs {
    internal string Charset = null;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode;
    public string Description { get { return _Description; } }
    internal string _Description;
  }

  public class SftpConnectionStatusEventArgs : EventArgs {
    internal string Charset = null;
    public string ConnectionEvent { get { return _ConnectionEvent; } }
    internal string _ConnectionEvent;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode;
    public string Description { get { return _Description; } }
    internal string _Description;
  }

  public class SftpDirListEventArgs : EventArgs {
    internal string Charset = null;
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

  public class SftpDisconnectedEventArgs : EventArgs {
    internal string Charset = null;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode;
    public string Description { get { return _Description; } }
    internal string _Description;
  }

  public class SftpEndTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction;
    public string LocalFile { get { return _LocalFile; } }
    internal string _LocalFile;
    public string RemoteFile { get { return _RemoteFile; } }
    internal string _RemoteFile;
  }

  public class SftpErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode;
    public string Description { get { return _Description; } }
    internal string _Description;
    public string LocalFile { get { return _LocalFile; } }
    internal string _LocalFile;
    public string RemoteFile { get { return _RemoteFile; } }
    internal string _RemoteFile;
  }

  public class SftpSSHCustomAuthEventArgs : EventArgs {
    internal string Charset = null;
    public string Packet { get { return _Packet; } set { _Packet = value; } }
    internal string _Packet;
  }

  public class SftpSSHKeyboardInteractiveEventArgs : EventArgs {
    internal string Charset = null;
    public string Name { get { return _Name; } }
    internal string _Name;
    public string Instructions { get { return _Instructions; } }
    internal string _Instructions;
    public string Prompt { get { return _Prompt; } }
    internal string _Prompt;
    public string Response { get { return _Response; } set { _Response = value; } }
    internal string _Response;
    public bool EchoResponse { get { return _EchoResponse; } }
    internal bool _EchoResponse;
  }

  public class SftpSSHServerAuthenticationEventArgs : EventArgs {
    internal string Charset = null;
    public byte[] HostKeyB { get { return _HostKeyB; } }
    public string HostKey { get { return ibe160C.Kb.U(_HostKeyB, Charset); } }
    internal byte[] _HostKeyB;
    public string Fingerprint { get { return _Fingerprint; } }
    internal string _Fingerprint;
    public string KeyAlgorithm { get { return _KeyAlgorithm; } }
    internal string _KeyAlgorithm;
    public string CertSubject { get { return _CertSubject; } }
    internal string _CertSubject;
    public string CertIssuer { get { return _CertIssuer; } }
    internal string _CertIssuer;
    public string Status { get { return _Status; } }
    internal string _Status;
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept;
  }

  public class SftpSSHStatusEventArgs : EventArgs {
    internal string Charset = null;
    public string Message { get { return _Message; } }
    internal string _Message;
  }

  public class SftpStartTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction;
    public string LocalFile { get { return _LocalFile; } }
    internal string _LocalFile;
    public string RemoteFile { get { return _RemoteFile; } }
    internal string _RemoteFile;
  }

  public class SftpTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction;
    public string LocalFile { get { return _LocalFile; } }
    internal string _LocalFile;
    public string RemoteFile { get { return _RemoteFile; } }
    internal string _RemoteFile;
    public long BytesTransferred { get { return _BytesTransferred; } }
    internal long _BytesTransferred;
    public int PercentDone { get { return _PercentDone; } }
    internal int _PercentDone;
    public byte[] TextB { get { return _TextB; } }
    public string Text { get { return ibe160C.Kb.U(_TextB, Charset); } }
    internal byte[] _TextB;
    public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
    internal bool _Cancel;
  }
  /// <summary>SSH authentication of Sftp (the engine carries out password authentication, 2).</summary>
  public enum SftpSSHAuthModes {
    amPassword = 2
  }

  /// <summary>Error raised by Sftp; carries the engine error's code and text.</summary>
  public class InEDISftpException : InEDIException {
    internal InEDISftpException(ibe160C.EdiEngineException e) : base(e) {
    }
  }

  /// <summary>Attributes of a remote file (a view over the engine's attributes).</summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class SFTPFileAttributes {
    private ibe160C.rP obj;

    public SFTPFileAttributes() { obj = new ibe160C.rP(); }
    internal SFTPFileAttributes(ibe160C.rP obj) { this.obj = obj; }
    internal ibe160C.rP Unwrap() { return obj; }

    /// <summary>The file's size in bytes.</summary>
    public long Size { get { return obj.Size; } }
    /// <summary>Whether the entry is a folder.</summary>
    public bool IsDir { get { return obj.IsDir; } }
    /// <summary>Permission bits (e.g. octal 644 as 420); -1 when not known.</summary>
    public int Permissions { get { return obj.Permissions; } set { obj.Permissions = value; } }
    /// <summary>Last write time in seconds since 1970 (UTC); -1 when not known.</summary>
    public long ModifiedTime { get { return obj.ModifiedTime; } set { obj.ModifiedTime = value; } }
    /// <summary>Last access time in seconds since 1970 (UTC); -1 when not known.</summary>
    public long AccessTime { get { return obj.AccessTime; } set { obj.AccessTime = value; } }
  }

  /// <summary>
  /// License provider for Sftp that first tries the key saved in the license context and otherwise
  /// fetches one at design time.
  /// </summary>
  sealed class SftpExtraValues : System.ComponentModel.LicenseProvider {
    public override License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
      int key = 0;
      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string s = null;
        try { s = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) { }
        if (s != null) {
          ((Sftp)instance).RuntimeLicense = s;
          return new ibe160C.Y(Encoding.Default.GetBytes(s + '\x00'));
        }
      }
      string saved = null;
      try { saved = ibe160C.n.E(84, type, ref key); } catch (Exception) { }
      if (saved != null) context.SetSavedLicenseKey(type, saved);
      return new ibe160C.Y(null);
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutSftpTypeEditor : ibe160C.I {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      return be(84, context, provider, value);
    }
  }
}
