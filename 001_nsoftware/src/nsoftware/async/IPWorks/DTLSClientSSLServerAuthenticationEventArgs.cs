using System;
using System.Threading;

namespace nsoftware.@async.IPWorks {
  using Common;
/// <summary>
///   The arguments for the SSLServerAuthentication event of DTLSClient.
/// </summary>
  public class DTLSClientSSLServerAuthenticationEventArgs : AsyncEventArgs {
    #region Constructor
	  public DTLSClientSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) : base (cancellationToken) {
    }
    #endregion
    
    #region Properties

    /// <summary>
    /// Character set that CertEncoded uses to decode the certificate bytes.
    /// </summary>
    internal string Charset;
    

    /// <summary>
    /// SourceAddress and SourcePort identify the server that sent the certificate.
    /// </summary>
    internal string _SourceAddress;
    /// <summary>
    ///   The IP address of the server.
    /// </summary>
    /// <remarks>
    ///   This is the IP address of the server.
    /// </remarks>
    public string SourceAddress {
      get { return this._SourceAddress; }
    }

    internal int _SourcePort;
    /// <summary>
    ///   The port that the server is using.
    /// </summary>
    /// <remarks>
    ///   This is the port the server is using to connect.
    /// </remarks>
    public int SourcePort {
      get { return this._SourcePort; }
    }


    internal byte[] _CertEncodedB;
    /// <summary>
    ///   The raw <see cref="CertEncoded" /> data, as a byte array.
    /// </summary>
    /// <remarks>
    ///   The raw, unconverted value of <see cref="CertEncoded"/>, as a byte array.
    /// 
    /// Using this property can be useful when the data being read from the component isn't a UTF-8 string. 
    /// 
    /// Example uses include binary data, character sets incompatible with UTF-8 (e.g. Shift-JIS used in Japan), multibyte unicode characters, and others. 
    /// 
    /// The behavior of this property is identical to <see cref="CertEncoded" />, only it does not attempt to automatically convert the data read into a .NET String.
    /// </remarks>
    public byte[] CertEncodedB {
      // Returns the stored array, not a copy, so edits made by a handler also change what
      // CertEncoded returns.
      get { return this._CertEncodedB; }
    }

    /// <summary>
    ///   The text-encoded certificate sent by the server.
    /// </summary>
    /// <remarks>
    ///   This is the certificate, as received from the server, converted to a String.
    /// </remarks>
    public string CertEncoded {
      get {
        // Decoded from CertEncodedB on every read; use CertEncodedB where the exact bytes matter,
        // since text conversion can lose data.
        return TextCodec.DecodeText(this.CertEncodedB, this.Charset);
      }
    }

    internal string _CertSubject;
    /// <summary>
    ///   The subject of the certificate sent by the server.
    /// </summary>
    /// <remarks>
    ///   This is the full subject of the certificate.
    /// </remarks>
    public string CertSubject {
      get { return this._CertSubject; }
    }

    internal string _CertIssuer;
    /// <summary>
    ///   The issuer of the certificate sent by the server.
    /// </summary>
    /// <remarks>
    ///   This is the full issuer of the certificate.
    /// </remarks>
    public string CertIssuer {
      get { return this._CertIssuer; }
    }

    /// <summary>
    /// Check Status before deciding Accept, because it describes the chain validation result.
    /// </summary>
    internal string _Status;
    /// <summary>
    ///   The validation status of the certificate used in the connection.
    /// </summary>
    /// <remarks>
    ///   This contains information describing the validation results of the certificate chain.
    /// </remarks>
    public string Status {
      get { return this._Status; }
    }

    /// <summary>
    /// Accept is the only property here with a setter; a handler sets it to false to reject the
    /// certificate and end the connection.
    /// </summary>
    internal bool _Accept;
    /// <summary>
    ///   Set this parameter to false to reject certificate and terminate connection.
    /// </summary>
    /// <remarks>
    /// The <see cref="Status" /> parameter should be checked to determine if there is cause to reject the connection.
    /// </remarks>
    public bool Accept {
      get { return this._Accept; }
      set { this._Accept = value; }
    }
    #endregion
  }
}
