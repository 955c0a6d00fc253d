// Public types of the Smtp component that the repository lacks: its event arguments, enums,
// recipient list, licence provider (product 23, in the form of MllpclientExtraValues) and About editor.
using System;
using System.ComponentModel;

namespace nsoftware.InEDI {
  public class SmtpConnectionStatusEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string ConnectionEvent { get { return _ConnectionEvent; } }
    internal string _ConnectionEvent;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode;
    public string Description { get { return _Description; } }
    internal string _Description;
  }

  public class SmtpEndTransferEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public int Direction { get { return _Direction; } }
    internal int _Direction;
  }

  public class SmtpErrorEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode;
    public string Description { get { return _Description; } }
    internal string _Description;
  }

  public class SmtpExpandEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string Address { get { return _Address; } }
    internal string _Address;
  }

  public class SmtpPITrailEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public int Direction { get { return _Direction; } }
    internal int _Direction;
    public string Message { get { return _Message; } }
    internal string _Message;
  }

  public class SmtpSSLServerAuthenticationEventArgs : EventArgs {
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

  public class SmtpSSLStatusEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string Message { get { return _Message; } }
    internal string _Message;
  }

  public class SmtpStartTransferEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public int Direction { get { return _Direction; } }
    internal int _Direction;
  }

  public class SmtpTransferEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public int Direction { get { return _Direction; } }
    internal int _Direction;
    public long BytesTransferred { get { return _BytesTransferred; } }
    internal long _BytesTransferred;
    public int PercentDone { get { return _PercentDone; } }
    internal int _PercentDone;
  }

  /// <summary>Authentication mechanisms of Smtp (only AUTH LOGIN, the default, is named).</summary>
  public enum SmtpAuthMechanisms { amUserPassword = 0 }

  /// <summary>Importance of the message (engine value 0: not given).</summary>
  public enum SmtpImportances { miUnspecified = 0 }

  /// <summary>Priority of the message (engine value 0: not given).</summary>
  public enum SmtpPriorities { epUnspecified = 0 }

  /// <summary>Sensitivity of the message (engine value 0: not given).</summary>
  public enum SmtpSensitivities { esUnspecified = 0 }

  /// <summary>SSL start modes of Smtp (the component's default raw value is 3).</summary>
  public enum SmtpSSLStartModes { sslNone = 3 }

  /// <summary>A recipient of the message; wraps the engine's entry.</summary>
  public sealed class MessageRecipient {
    private object obj;
    internal MessageRecipient(object obj) { this.obj = obj; }
    internal object Unwrap() { return obj; }
  }

  /// <summary>The message's recipients (a view over the engine's list).</summary>
  public sealed class MessageRecipientList : System.Collections.ObjectModel.Collection<MessageRecipient> {
    internal MessageRecipientList(ibe160C.EngineArrayList list, bool readOnly)
      : base(new EngineList<MessageRecipient>(list, readOnly, item => new MessageRecipient(item), recipient => recipient.Unwrap())) {
    }
  }

  internal sealed class SmtpExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        try { key = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) { }
        if (key != null) {
          ((Smtp)instance).RuntimeLicense = key;
          return new ibe160C.Y(System.Text.Encoding.Default.GetBytes(key + '\0'));
        }
      }
      int status = 0;
      string trial = null;
      try { trial = ibe160C.n.E(23, type, ref status); } catch (Exception) { }
      if (trial != null) context.SetSavedLicenseKey(type, trial);
      return new ibe160C.Y(null);
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutSmtpTypeEditor : ibe160C.I {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      return be(23, context, provider, value);
    }
  }
}

namespace nsoftware.InEDI {
  /// <summary>Error raised by Smtp.</summary>
  public class InEDISmtpException : InEDIException {
    internal InEDISmtpException(ibe160C.EdiEngineException e) : base(e) {
    }
  }
}
