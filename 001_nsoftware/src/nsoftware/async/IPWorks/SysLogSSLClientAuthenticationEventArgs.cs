/*
 * Hands a handler the certificate a client presents to a SysLog connection, along with the peer's
 * address, the certificate's subject and issuer, and a status. Accept is the one property with a
 * setter, so it is the only value the handler can write back.
 */
using System.Threading;

namespace nsoftware.@async.IPWorks {
  public class SysLogSSLClientAuthenticationEventArgs : AsyncEventArgs {
		internal string Charset;
  
    internal string _RemoteAddress;
    internal int _RemotePort;
    internal byte[]_CertEncodedB;
    internal string _CertSubject;
    internal string _CertIssuer;
    internal string _Status;
    internal bool _Accept;


    public SysLogSSLClientAuthenticationEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}

    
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
		/// Decodes the encoded certificate bytes with Charset each time it is read; CertEncodedB
		/// gives the same bytes undecoded.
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
      // Starts as whatever was stored in _Accept before the handler runs, false if nothing was
      // set.
      get { return _Accept; }
      set { _Accept = value; }
    }

  }
}
