using System;

// The PGPWriter component's exception and event arguments (absent from the first commit), written from PGPWriter.cs's
// Fire* methods and completion handlers, in the pattern of the PGPKeyring/PGPKeyManager ones.
namespace nsoftware.SecureBlackbox {
[Serializable()]
public class SecureBlackboxPGPWriterException : SecureBlackboxException {
    public SecureBlackboxPGPWriterException() : base() { }
    public SecureBlackboxPGPWriterException(string msg) : base(msg) { }
    public SecureBlackboxPGPWriterException(string msg, System.Exception e) : base(msg, e) { }
    internal SecureBlackboxPGPWriterException(Core.SecureBlackboxErrorBase e) : base(e) { }
}

public class PGPWriterSupercoreInterceptEventArgs : EventArgs {
  internal string Charset;
  internal int _opId;
  internal string _id;
  internal object _obj;
  public int OpId { get { return _opId; } }
  public string Id { get { return _id; } }
  public object Obj { get { return _obj; } }
}

public class PGPWriterErrorEventArgs : EventArgs {
  internal string Charset;
  internal int _ErrorCode;
  internal string _Description;
  public int ErrorCode { get { return _ErrorCode; } }
  public string Description { get { return _Description; } }
}

public class PGPWriterExternalSignEventArgs : EventArgs {
  internal string Charset;
  internal string _OperationId;
  internal string _HashAlgorithm;
  internal string _Pars;
  internal string _Data;
  internal string _SignedData;
  public string OperationId { get { return _OperationId; } }
  public string HashAlgorithm { get { return _HashAlgorithm; } }
  public string Pars { get { return _Pars; } }
  public string Data { get { return _Data; } }
  public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
}

public class PGPWriterKeyPassphraseNeededEventArgs : EventArgs {
  internal string Charset;
  internal string _KeyID;
  internal string _UserID;
  internal bool _MainKey;
  internal string _Passphrase;
  internal bool _Skip;
  public string KeyID { get { return _KeyID; } }
  public string UserID { get { return _UserID; } }
  public bool MainKey { get { return _MainKey; } }
  public string Passphrase { get { return _Passphrase; } set { _Passphrase = value; } }
  public bool Skip { get { return _Skip; } set { _Skip = value; } }
}

public class PGPWriterNotificationEventArgs : EventArgs {
  internal string Charset;
  internal string _EventID;
  internal string _EventParam;
  public string EventID { get { return _EventID; } }
  public string EventParam { get { return _EventParam; } }
}

public class PGPWriterProgressEventArgs : EventArgs {
  internal string Charset;
  internal long _Current;
  internal long _Total;
  internal bool _Cancel;
  public long Current { get { return _Current; } }
  public long Total { get { return _Total; } }
  public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
}

public class PGPWriterAsyncCompletedEventArgs : EventArgs {
  internal int _ErrorCode;
  internal string _Description;
  public int ErrorCode { get { return _ErrorCode; } }
  public string Description { get { return _Description; } }
}
}
