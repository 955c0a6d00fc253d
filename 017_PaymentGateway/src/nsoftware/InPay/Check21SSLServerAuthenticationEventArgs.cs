using System;
namespace nsoftware.InPay {

  /// <summary>The event arguments used with the Check21.SSLServerAuthentication event.</summary>
  public class Check21SSLServerAuthenticationEventArgs : System.EventArgs {

    /// <summary>The certificate supplied by the client.</summary>
    /// <remarks>
    /// The value is sent as a byte array, which contains characters in the range of 0-255.  This facilitates working with binary data and character encodings.  To convert it to a  <see cref="System.String" /> , use the <see cref="System.Text.Encoding.GetString(byte[], int, int)" /> method.  For example,  <see cref="System.String" />  <c>myString = Encoding.Default.GetString(CertEncoded, 0, CertEncoded.Length)</c> .
    /// 
    /// </remarks>
    public byte[] CertEncodedB {
      // Returns the stored array itself, so changes made by a handler are visible to later readers
      // of these args.
      get { return _CertEncodedB; }
    }
    internal string Charset = null;
    internal byte[] _CertEncodedB = null;
    public string CertEncoded {
      // Decoded on every read from the raw bytes using Charset; when Charset is null the decoder's
      // default applies.
      get { return PaymentGateway.BytesDecoder.W(CertEncodedB, Charset); }
    }

    /// <summary>The subject of the certificate.</summary>
    /// <remarks>The information is sent as a string containing the set {C, SP, L, STREET, O, CN, OU}.</remarks>
    public string CertSubject {
      get { return _CertSubject; }
    }
    internal string _CertSubject = null;

    /// <summary>The name of the certificate authority.</summary>
    /// <remarks>The information is sent as a string containing the set {C, SP, L, STREET, O, CN, OU}.</remarks>
    public string CertIssuer {
      get { return _CertIssuer; }
    }
    internal string _CertIssuer = null;

    /// <summary>Contains status messages throughout the handshake.</summary>
    public string Status {
      get { return _Status; }
    }
    internal string _Status = null;

    /// <summary>Indicates whether the client wants to accept or refuse the certificate (server authentication only).</summary>
    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }
    /// <summary>
    /// Defaults to false, so the certificate is refused unless a handler sets Accept to true.
    /// </summary>
    internal bool _Accept = false;


    /// <exclude />
    public Check21SSLServerAuthenticationEventArgs() {
    }
  }
}
