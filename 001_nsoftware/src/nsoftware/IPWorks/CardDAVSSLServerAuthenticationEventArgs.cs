/*
 * Gives a handler a server certificate's raw bytes, subject, issuer and status, all read-only.
 * Accept is the only writable value.
 */
namespace nsoftware.IPWorks {
  using System;
  using nsoftware.Async;
  public class CardDAVSSLServerAuthenticationEventArgs : EventArgs {

    internal byte[] _CertEncodedB;
    public byte[] CertEncodedB { get { return _CertEncodedB; } }

    /// <summary>
    /// Converts CertEncodedB with Charset on each read and caches nothing, so repeated reads repeat
    /// the conversion.
    /// </summary>
    public string CertEncoded { get { return Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset); } }

    internal string _CertSubject;

    internal string _CertIssuer;

    internal string _Status;

    internal bool _Accept;

    public string CertSubject { get { return _CertSubject; } }

    public string CertIssuer { get { return _CertIssuer; } }

    public string Status { get { return _Status; } }

    public bool Accept { get { return _Accept; }
      set { _Accept = value; }
    }

    internal string Charset;

    public CardDAVSSLServerAuthenticationEventArgs() {  }
  }
}
