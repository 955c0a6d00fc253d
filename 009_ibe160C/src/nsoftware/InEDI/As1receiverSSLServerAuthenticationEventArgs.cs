using System;

namespace nsoftware.InEDI {
  public class As1receiverSSLServerAuthenticationEventArgs : EventArgs {

    ///<summary>The encoded certificate sent by the server.</summary>
    public byte[] CertEncodedB { 
      get {
        return _CertEncodedB;
      }
    }
    internal byte[] _CertEncodedB = null;

    ///<summary>The encoded certificate sent by the server.</summary>
    public string CertEncoded { 
      get {
        // Decoded with Charset on every read; CertEncodedB keeps the exact bytes the server sent.
        return ibe160C.Kb.U(CertEncodedB, this.Charset);
      }
    }

    ///<summary>The subject of the certificate presented by the SSL server.</summary>
    public string CertSubject { 
      get {
        return _CertSubject;
      }
    }
    internal string _CertSubject = null;

    ///<summary>The issuer of the certificate presented by the SSL server.</summary>
    public string CertIssuer { 
      get {
        return _CertIssuer;
      }
    }
    internal string _CertIssuer = null;

    ///<summary>The status of the certificate presented by the SSL server.</summary>
    public string Status { 
      get {
        return _Status;
      }
    }
    internal string _Status = null;

    ///<summary>Indicates whether the server certificate is accepted.</summary>
    public bool Accept { 
      get {
        return _Accept;
      }
      set {
        _Accept = value;
      }
    }
    /// <summary>
    /// Defaults to false, so a server certificate counts as rejected unless a handler sets Accept
    /// to true.
    /// </summary>
    internal bool _Accept = false;

    public As1receiverSSLServerAuthenticationEventArgs() {}
    internal string Charset = null;
  }
}
