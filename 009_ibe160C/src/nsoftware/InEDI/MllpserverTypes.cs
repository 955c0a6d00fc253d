// Public types of the Mllpserver component that the repository lacks: its event arguments, MLLP
// versions, connection map and error.
using System;

namespace nsoftware.InEDI {
  public class MllpserverAckInEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string ConnectionId { get { return _ConnectionId; } }
    internal string _ConnectionId;
    public bool Accepted { get { return _Accepted; } }
    internal bool _Accepted;
  }

  public class MllpserverAckOutEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string ConnectionId { get { return _ConnectionId; } }
    internal string _ConnectionId;
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept;
  }

  public class MllpserverConnectedEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string ConnectionId { get { return _ConnectionId; } }
    internal string _ConnectionId;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode;
    public string Description { get { return _Description; } }
    internal string _Description;
  }

  public class MllpserverConnectionRequestEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string Address { get { return _Address; } }
    internal string _Address;
    public int Port { get { return _Port; } }
    internal int _Port;
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept;
  }

  public class MllpserverDisconnectedEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string ConnectionId { get { return _ConnectionId; } }
    internal string _ConnectionId;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode;
    public string Description { get { return _Description; } }
    internal string _Description;
  }

  public class MllpserverEndTransferEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string ConnectionId { get { return _ConnectionId; } }
    internal string _ConnectionId;
  }

  public class MllpserverErrorEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string ConnectionId { get { return _ConnectionId; } }
    internal string _ConnectionId;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode;
    public string Description { get { return _Description; } }
    internal string _Description;
  }

  public class MllpserverLogEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string ConnectionId { get { return _ConnectionId; } }
    internal string _ConnectionId;
    public int LogLevel { get { return _LogLevel; } }
    internal int _LogLevel;
    public string Message { get { return _Message; } }
    internal string _Message;
    public string LogType { get { return _LogType; } }
    internal string _LogType;
  }

  public class MllpserverSSLClientAuthenticationEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string ConnectionId { get { return _ConnectionId; } }
    internal string _ConnectionId;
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

  public class MllpserverSSLStatusEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string ConnectionId { get { return _ConnectionId; } }
    internal string _ConnectionId;
    public string Message { get { return _Message; } }
    internal string _Message;
  }

  public class MllpserverStartTransferEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string ConnectionId { get { return _ConnectionId; } }
    internal string _ConnectionId;
  }

  public class MllpserverTransferEventArgs : EventArgs {
    public string Charset { get { return _Charset; } set { _Charset = value; } }
    internal string _Charset;
    public string ConnectionId { get { return _ConnectionId; } }
    internal string _ConnectionId;
    public long BytesTransferred { get { return _BytesTransferred; } }
    internal long _BytesTransferred;
    public byte[] DataB { get { return _dataB; } }
    internal byte[] _dataB;
  }

  /// <summary>MLLP versions of Mllpserver (the engine accepts 1 and 2).</summary>
  public enum MllpserverVersions {
    mvVersion1 = 1,
    mvVersion2 = 2
  }

  /// <summary>The server's connections by id; wraps the engine's map.</summary>
  public sealed class MLLPConnectionMap {
    private object obj;
    internal MLLPConnectionMap(object obj) { this.obj = obj; }
  }

  /// <summary>Error raised by Mllpserver.</summary>
  public class InEDIMllpserverException : InEDIException {
    internal InEDIMllpserverException(EngineInternal.EngineException e) : base(e) {
    }
  }
}
