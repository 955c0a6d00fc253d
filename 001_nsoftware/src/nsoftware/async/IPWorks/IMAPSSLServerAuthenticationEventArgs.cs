/*
 * Event data presented while the IMAP component checks a server certificate: raw certificate
 * bytes, subject, issuer and status text, plus a writable Accept flag that a handler can set on
 * the object.
 */
using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

public class IMAPSSLServerAuthenticationEventArgs : AsyncEventArgs {
  internal String Charset;

  internal Byte[] _CertEncodedB;
  internal String _CertSubject;
  internal String _CertIssuer;
  internal String _Status;
  internal Boolean _Accept;

  public IMAPSSLServerAuthenticationEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken)
  {
  }

  public Byte[] CertEncodedB {
    get {
      return(_CertEncodedB);
    }
  }

  /// <summary>
  /// Decodes the raw bytes with the Charset field on every read, so no decoded copy is cached.
  /// </summary>
  public String CertEncoded {
    get {
      return(Common.TextCodec.DecodeText(CertEncodedB, Charset));
    }
  }

  public String CertSubject {
    get {
      return(_CertSubject);
    }
  }

  public String CertIssuer {
    get {
      return(_CertIssuer);
    }
  }

  public String Status {
    get {
      return(_Status);
    }
  }

  public Boolean Accept {
    get {
      return(_Accept);
    }
    set {
      _Accept = value;
    }
  }
}

} // namespace
