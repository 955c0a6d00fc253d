// Public types of the Htmlmailer component that the repository lacks: its event arguments, enums,
// attachment and image lists, and error.
using System;
using System.ComponentModel;

namespace nsoftware.InEDI {
  public class HtmlmailerConnectionStatusEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string ConnectionEvent { get { return _ConnectionEvent; } }
    internal string _ConnectionEvent;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode;
    public string Description { get { return _Description; } }
    internal string _Description;
  }

  public class HtmlmailerEndTransferEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public int Direction { get { return _Direction; } }
    internal int _Direction;
  }

  public class HtmlmailerErrorEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode;
    public string Description { get { return _Description; } }
    internal string _Description;
  }

  public class HtmlmailerPITrailEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public int Direction { get { return _Direction; } }
    internal int _Direction;
    public string Message { get { return _Message; } }
    internal string _Message;
  }

  public class HtmlmailerSSLServerAuthenticationEventArgs : EventArgs {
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

  public class HtmlmailerSSLStatusEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string Message { get { return _Message; } }
    internal string _Message;
  }

  public class HtmlmailerStartTransferEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public int Direction { get { return _Direction; } }
    internal int _Direction;
  }

  public class HtmlmailerTransferEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public int Direction { get { return _Direction; } }
    internal int _Direction;
    public long BytesTransferred { get { return _BytesTransferred; } }
    internal long _BytesTransferred;
    public int PercentDone { get { return _PercentDone; } }
    internal int _PercentDone;
  }

  /// <summary>Authentication mechanisms of Htmlmailer (only AUTH LOGIN, the default, is named).</summary>
  public enum HtmlmailerAuthMechanisms { amUserPassword = 0 }

  /// <summary>Importance of the message (engine value 0: not given).</summary>
  public enum HtmlmailerImportances { miUnspecified = 0 }

  /// <summary>Priority of the message (engine value 0: not given).</summary>
  public enum HtmlmailerPriorities { epUnspecified = 0 }

  /// <summary>Sensitivity of the message (engine value 0: not given).</summary>
  public enum HtmlmailerSensitivities { esUnspecified = 0 }

  /// <summary>SSL start modes of Htmlmailer (the component's default raw value is 3).</summary>
  public enum HtmlmailerSSLStartModes { sslNone = 3 }

  /// <summary>A file to attach; wraps the engine's entry.</summary>
  public sealed class FileAttachment {
    private object obj;
    internal FileAttachment(object obj) { this.obj = obj; }
    internal object Unwrap() { return obj; }
  }

  /// <summary>The files to attach (a view over the engine's list).</summary>
  public sealed class FileAttachmentList : System.Collections.ObjectModel.Collection<FileAttachment> {
    internal FileAttachmentList(ibe160C.EngineArrayList list, bool readOnly)
      : base(new EngineList<FileAttachment>(list, readOnly, item => new FileAttachment(item), file => file.Unwrap())) {
    }
  }

  /// <summary>An image of the HTML body; wraps the engine's entry.</summary>
  public sealed class HTMLImage {
    private object obj;
    internal HTMLImage(object obj) { this.obj = obj; }
    internal object Unwrap() { return obj; }
  }

  /// <summary>The images of the HTML body (a view over the engine's list).</summary>
  public sealed class HTMLImageList : System.Collections.ObjectModel.Collection<HTMLImage> {
    internal HTMLImageList(ibe160C.EngineArrayList list, bool readOnly)
      : base(new EngineList<HTMLImage>(list, readOnly, item => new HTMLImage(item), image => image.Unwrap())) {
    }
  }
}

namespace nsoftware.InEDI {
  /// <summary>Error raised by Htmlmailer.</summary>
  public class InEDIHtmlmailerException : InEDIException {
    internal InEDIHtmlmailerException(ibe160C.EdiEngineException e) : base(e) {
    }
  }
}
