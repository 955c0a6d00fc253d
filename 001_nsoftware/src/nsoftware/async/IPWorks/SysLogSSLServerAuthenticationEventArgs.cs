/*
 * Hands a handler the certificate a server presents to a SysLog connection, with the remote
 * endpoint, the certificate's subject and issuer, and a status. Only Accept can be written, which
 * lets the handler return its decision on this object.
 */
using System.Threading;

namespace nsoftware.@async.IPWorks {
  public class SysLogSSLServerAuthenticationEventArgs : AsyncEventArgs {
		internal string Charset;
  
    internal string _RemoteAddress;
    internal int _RemotePort;
    internal byte[]_CertEncodedB;
    internal string _CertSubject;
    internal string _CertIssuer;
    internal string _Status;
    internal bool _Accept;


    public SysLogSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}

    
    public string RemoteAddress {
      get { return _RemoteAddress; }
    }

    public int RemotePort {
      get { return _RemotePort; }
    }

    public byte[] CertEncodedB {
      get { return _CertEncodedB; }
    }
		/// <summary>
		/// Re-decodes the certificate bytes with Charset on each read rather than caching the text.
		/// </summary>
		public string CertEncoded {
			get { return Clock3.TextCodec.DecodeText(_CertEncodedB, Charset); }
		}

    public string CertSubject {
      get { return _CertSubject; }
    }

    public string CertIssuer {
      get { return _CertIssuer; }
    }

    public string Status {
      get { return _Status; }
    }

    public bool Accept {
      // Holds false unless _Accept was set before the handler runs, since a bool field defaults to
      // false.
      get { return _Accept; }
      set { _Accept = value; }
    }

  }
}
