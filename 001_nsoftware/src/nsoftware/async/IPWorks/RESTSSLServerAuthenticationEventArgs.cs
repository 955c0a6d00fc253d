/*
 * Carries a REST SSLServerAuthentication event's certificate bytes, subject, issuer and status,
 * plus an Accept flag. Assembly code fills the internal fields, and Accept is the only property a
 * handler can set; the cancellation token goes to the AsyncEventArgs base.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTSSLServerAuthenticationEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal byte[] _CertEncodedB;
    internal String _CertSubject;
    internal String _CertIssuer;
    internal String _Status;
    internal bool _Accept;

    public RESTSSLServerAuthenticationEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public byte[] CertEncodedB {
      get {
        return _CertEncodedB;
      }
    }

    /// <summary>
    /// Decodes CertEncodedB with the Charset field on every read rather than storing a string, so
    /// the result follows whatever Charset holds at that moment.
    /// </summary>
    public String CertEncoded {
      get {
        return Common.TextCodec.DecodeText(CertEncodedB, Charset);
      }
    }

    public String CertSubject {
      get {
        return _CertSubject;
      }
    }

    public String CertIssuer {
      get {
        return _CertIssuer;
      }
    }

    public String Status {
      get {
        return _Status;
      }
    }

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
