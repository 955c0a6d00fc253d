using System;

namespace nsoftware.DraviNix
{
    
  /// <summary>
  ///  Fired when the client presents its credentials to the server.
  /// </summary>
  public class SNMPTCPTrapMgrSSLClientAuthenticationEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// The certificate string is decoded on every read using the current Charset, so setting
    /// Charset needs no extra step here.
    /// </summary>
    public string Charset{ get { return _Charset; } set { _Charset = value;}}
    private string _Charset = "iso-8859-1";
    
    internal string _RemoteAddress;
    /// <summary>
    ///  The IP address of the client.
    /// </summary>
    public string RemoteAddress
    {
      get { return this._RemoteAddress; }
    }
    
    internal int _RemotePort;
    /// <summary>
    ///  The port of the client.
    /// </summary>
    public int RemotePort
    {
      get { return this._RemotePort; }
    }
    internal byte[] _CertEncodedB;
    /// <summary>
    ///  The client's certificate.
    /// </summary>
    public string CertEncoded
    {
      // A new string is decoded on each read. CertEncodedB returns the raw bytes with no
      // conversion.
      get { return((DraviNixCharset) this.Charset).Decode(this._CertEncodedB); }
    }
    
    /// <summary>
    ///  The client's certificate.
    /// </summary>
    public byte[] CertEncodedB
    {
      get { return this._CertEncodedB; }
    }
    
    internal string _CertSubject;
    /// <summary>
    ///  The client's certificate subject.
    /// </summary>
    public string CertSubject
    {
      get { return this._CertSubject; }
    }
    
    internal string _CertIssuer;
    /// <summary>
    ///  The client's certificate issuer.
    /// </summary>
    public string CertIssuer
    {
      get { return this._CertIssuer; }
    }
    
    /// <summary>
    /// This is the validation result reported by the engine before the handler decides.
    /// </summary>
    internal string _Status;
    /// <summary>
    ///  The status of the certificate validation.
    /// </summary>
    public string Status
    {
      get { return this._Status; }
    }
    
    /// <summary>
    /// The handler's value is returned to the engine through accept[0]. Setting it to false rejects
    /// the client.
    /// </summary>
    public bool _Accept;
    /// <summary>
    ///  Set this to false to reject the client.
    /// </summary>
    public bool Accept
    {
      get { return this._Accept; }
      set { this._Accept = value; }
    }
    
    /// <summary>
    ///  A collection of key value pairs.
    /// </summary> 
    public KeyValuePairList Tags = new KeyValuePairList();

  }
  

  
}
