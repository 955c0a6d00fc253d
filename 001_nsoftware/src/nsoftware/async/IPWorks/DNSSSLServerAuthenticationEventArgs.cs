using System.Threading;
using Common;
/// <summary>
/// Fired after the server sends its certificate to the client for verification.
/// </summary>
/// <remarks>
/// This event is fired after the server sends its certificate to the client for verification. This event only applies to SSL connections.<br/>
///  <br/>
/// Developers may handle this event to inspect the certificate before the handshake continues. By inspecting the CertEncoded, CertSubject, CertIssuer, and Status parameters, developers can decide if the server should be trusted or not. If all is well, Accept should be set to true and the connection will continue. Otherwise, Accept should be set to false and the connection will be terminated.<br/>
/// </remarks>
namespace nsoftware.@async.IPWorks {

public class DNSSSLServerAuthenticationEventArgs : AsyncEventArgs
{
  internal string Charset;
  internal string _RemoteAddress;
  internal int _RemotePort;
  internal byte[] _CertEncodedB;
  internal string _CertSubject;
  internal string _CertIssuer;
  internal string _Status;
  internal bool _Accept;

        public DNSSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) : base(cancellationToken)
        {
        }
        public string RemoteAddress {
    get {
      return _RemoteAddress;
    } 
  }
  public int RemotePort {
    get {
      return _RemotePort;
    } 
  }
  /// <summary>
  /// Returns the internal array itself, so a handler that changes it also changes what CertEncoded
  /// returns.
  /// </summary>
  public byte[] CertEncodedB {
    get {
      return _CertEncodedB;
    } 
  }
  /// <summary>
  /// Decoded from the raw bytes with Charset on every read. Nothing is cached.
  /// </summary>
  public string CertEncoded {
    get {
      return TextCodec.DecodeText(_CertEncodedB, Charset);
    } 
  }
  public string CertSubject {
    get {
      return _CertSubject;
    } 
  }
  public string CertIssuer {
    get {
      return _CertIssuer;
    } 
  }
  public string Status {
    get {
      return _Status;
    } 
  }
  /// <summary>
  /// This is the only member handlers can write. The value left after the handlers run decides
  /// whether the connection continues.
  /// </summary>
  public bool Accept {
    get {
      return _Accept;
    }
    set {
      _Accept = value;
    } 
  }
  
}


}
