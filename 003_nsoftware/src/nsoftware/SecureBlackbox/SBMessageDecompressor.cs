/*
 * Event argument classes for decryptor events: intercepts, errors, external decryption,
 * notifications, found recipients and completed async operations. Values are set through internal
 * fields and exposed read-only. The exceptions are Charset on the intercept arguments and Data on
 * the external-decrypt arguments, which have setters so a handler can hand a value back. Most
 * classes also keep an internal Charset field with no public accessor.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox
{

  #region Events
  /// <summary>
  /// Obj carries whatever object the raiser passes, such as a component instance.
  /// </summary>
  public class MessageDecryptorSupercoreInterceptEventArgs : EventArgs {
    internal int _opId;
    public int OpId {
      get {
        return _opId;
      }
    }

    internal String _id;
    public String Id {
      get {
        return _id;
      }
    }

    internal Object _obj;
    public Object Obj {
      get {
        return _obj;
      }
    }

    internal String _charset;
    public String Charset {
      get {
        return _charset;
      }
      set {
        _charset = value;
      }
    }
  }
 
  public class MessageDecryptorErrorEventArgs : EventArgs {
    internal int _ErrorCode;
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    internal String _Description;
    public String Description {
      get {
        return _Description;
      }
    }
    internal String Charset;
  }

  public class MessageDecryptorExternalDecryptEventArgs : EventArgs {
    internal String _OperationId;
    public String OperationId {
      get {
        return _OperationId;
      }
    }

    internal String _Algorithm;
    public String Algorithm {
      get {
        return _Algorithm;
      }
    }

    internal String _Pars;
    public String Pars {
      get {
        return _Pars;
      }
    }

    internal String _EncryptedData;
    public String EncryptedData {
      get {
        return _EncryptedData;
      }
    }

    /// <summary>
    /// The only settable member of this class; the handler writes its result here for the raiser to
    /// read after the event.
    /// </summary>
    internal String _Data;
    public String Data {
      get {
        return _Data;
      }
      set {
        _Data = value;
      }
    }
    internal String Charset;
  }

  public class MessageDecryptorNotificationEventArgs : EventArgs {
    internal String _EventID;
    public String EventID {
      get {
        return _EventID;
      }
    }

    internal String _EventParam;
    public String EventParam {
      get {
        return _EventParam;
      }
    }
    internal String Charset;
  }

  public class MessageDecryptorRecipientFoundEventArgs : EventArgs {
    internal String _IssuerRDN;
    public String IssuerRDN {
      get {
        return _IssuerRDN;
      }
    }

    /// <summary>
    /// The stored arrays are returned directly, so a handler that changes them changes the event's
    /// data.
    /// </summary>
    internal byte[] _SerialNumber;
    public byte[] SerialNumber {
      get {
        return _SerialNumber;
      }
    }

    internal byte[] _SubjectKeyID;
    public byte[] SubjectKeyID {
      get {
        return _SubjectKeyID;
      }
    }

    internal Boolean _CertFound;
    public Boolean CertFound {
      get {
        return _CertFound;
      }
    }
    internal String Charset;
  }

  /// <summary>
  /// Unlike the other argument classes here, this one has no Charset field.
  /// </summary>
  public class MessageDecryptorAsyncCompletedEventArgs : EventArgs {
    internal int _ErrorCode;
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    internal String _Description;
    public String Description {
      get {
        return _Description;
      }
    }
  }
  #endregion
}
