using System;
using Asn1Support;
using CertificateTools;
namespace nsoftware.IPWorks {
/// <summary>
/// Event data for the DTLS client's connect event. The internal fields are filled by the code that
/// raises the event and are exposed read-only.
/// </summary>
public class DTLSClientConnectedEventArgs : EventArgs
{
  internal string Charset;
  
  internal string _Address;
  internal int _Port;
  internal int _StatusCode;
  internal string _Description;

/// <summary>Information about the server connection.</summary>
  public string Address { get { return _Address; } }
/// <summary>Information about the server connection.</summary>
  public int Port { get { return _Port; } }
/// <summary>The status code returned by the host.</summary>
  public int StatusCode { get { return _StatusCode; } }
/// <summary>The status description returned by the host.</summary>
  public string Description { get { return _Description; } }

};
}

namespace nsoftware.IPWorks {
public class DTLSClientDataInEventArgs : EventArgs
{
  /// <summary>
  /// Selects the text encoding that Datagram uses to decode DatagramB.
  /// </summary>
  internal string Charset;
  
  /// <summary>
  /// The datagram is held as raw bytes. Datagram decodes them again on every read and returns a new
  /// string each time.
  /// </summary>
  internal byte[] _DatagramB;
  internal string _SourceAddress;
  internal int _SourcePort;

/// <summary>The datagram read.</summary>
  public byte[] DatagramB { get { return _DatagramB; } }
/// <summary>The datagram read.</summary>
  public string Datagram { get { return EncodingHelper.ToText(DatagramB, Charset); } }
/// <summary>Information about the incoming host connection.</summary>
  public string SourceAddress { get { return _SourceAddress; } }
/// <summary>Information about the incoming host connection.</summary>
  public int SourcePort { get { return _SourcePort; } }

};
}

namespace nsoftware.IPWorks {
public class DTLSClientDisconnectedEventArgs : EventArgs
{
  internal string Charset;
  
  internal string _Address;
  internal int _Port;
  internal int _StatusCode;
  internal string _Description;

/// <summary>Information about the server connection.</summary>
  public string Address { get { return _Address; } }
/// <summary>Information about the server connection.</summary>
  public int Port { get { return _Port; } }
/// <summary>The status code returned by the host.</summary>
  public int StatusCode { get { return _StatusCode; } }
/// <summary>A human-readable description of the disconnect.</summary>
  public string Description { get { return _Description; } }

};
}

namespace nsoftware.IPWorks {
public class DTLSClientErrorEventArgs : EventArgs
{
  internal string Charset;
  
  internal int _ErrorCode;
  internal string _Description;

/// <summary>The code associated with this error.</summary>
  public int ErrorCode { get { return _ErrorCode; } }
/// <summary>A description of the error received.</summary>
  public string Description { get { return _Description; } }

};
}

namespace nsoftware.IPWorks {
public class DTLSClientLogEventArgs : EventArgs
{
  internal string Charset;
  
  internal int _LogLevel;
  internal string _Message;
  internal string _LogType;

/// <summary>An indication as to the relative importance of the message.  The higher the number, the more critical the message.</summary>
  public int LogLevel { get { return _LogLevel; } }
/// <summary>A description of the event.</summary>
  public string Message { get { return _Message; } }
/// <summary>The type of message being logged.</summary>
  public string LogType { get { return _LogType; } }

};
}

namespace nsoftware.IPWorks {
/// <summary>
/// Carries certificate details during the handshake. Accept is the only writable member, so setting
/// it is the handler's only way to answer.
/// </summary>
public class DTLSClientSSLServerAuthenticationEventArgs : EventArgs
{
  internal string Charset;
  
  internal string _SourceAddress;
  internal int _SourcePort;
  /// <summary>
  /// CertEncoded decodes these bytes with Charset on each read. Use CertEncodedB when the raw
  /// encoding is needed.
  /// </summary>
  internal byte[] _CertEncodedB;
  internal string _CertSubject;
  internal string _CertIssuer;
  internal string _Status;
  internal bool _Accept;

/// <summary>Information about the client connection.</summary>
  public string SourceAddress { get { return _SourceAddress; } }
/// <summary>Information about the client connection.</summary>
  public int SourcePort { get { return _SourcePort; } }
/// <summary>The certificate provided by the client.</summary>
  public byte[] CertEncodedB { get { return _CertEncodedB; } }
  /// <summary>The certificate provided by the client.</summary>
  public string CertEncoded { get { return EncodingHelper.ToText(CertEncodedB, Charset); } }
/// <summary>The certificate provided by the client.</summary>
  public string CertSubject { get { return _CertSubject; } }
/// <summary>The certificate provided by the client.</summary>
  public string CertIssuer { get { return _CertIssuer; } }
/// <summary>The certificate provided by the client.</summary>
  public string Status { get { return _Status; } }
/// <summary>Set this parameter to false to reject the certification.</summary>
  public bool Accept { get { return _Accept; } set { _Accept = value; } }

};
}

namespace nsoftware.IPWorks {
/// <summary>
/// Carries only the message text. Unlike DNSSSLStatusEventArgs, it has no remote address or port.
/// </summary>
public class DTLSClientSSLStatusEventArgs : EventArgs
{
	internal string Charset;


  internal string _Message;

/// <summary>The text of the status message.</summary>
  public string Message { get { return _Message; } }

};
}
