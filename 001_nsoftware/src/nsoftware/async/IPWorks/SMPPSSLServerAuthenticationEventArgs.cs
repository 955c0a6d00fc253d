using System;
using Common;

#pragma warning disable CS1591

namespace nsoftware.@async.IPWorks {

	/// <summary>   SMPPSSLServerAuthenticationEventArgs type. </summary>
	public class SMPPSSLServerAuthenticationEventArgs : AsyncEventArgs {

		/// <summary>   The character set to be used for string parameters.</summary>
		internal String Charset;
		
		/// <summary>
		/// CertEncoded decodes these bytes with Charset on each read. Both describe the same
		/// certificate.
		/// </summary>
		internal byte[] _CertEncodedB;

		internal String _CertSubject;

		internal String _CertIssuer;

		/// <summary>
		/// Text status of the certificate, worth checking before setting Accept.
		/// </summary>
		internal String _Status;
		internal bool _Accept;

		public SMPPSSLServerAuthenticationEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}

		/// <summary>   The certificate (PEM/Base64 encoded).</summary>
		/// <remarks>  
		/// </remarks>
		public byte[] CertEncodedB { get { return _CertEncodedB; }  }
		
		/// <summary>   The certificate (PEM/Base64 encoded).</summary>
		/// <remarks>  
		/// </remarks>
		public String CertEncoded { get { return TextCodec.DecodeText(CertEncodedB, Charset); }  }
		
		/// <summary>   The subject of the certificate used for client authentication.</summary>
		/// <remarks>  
		/// </remarks>
		public String CertSubject { get { return _CertSubject; }  }
		
		/// <summary>   The issuer of the certificate used for client authentication. </summary>
		/// <remarks>  
		/// </remarks>
		public String CertIssuer { get { return _CertIssuer; }  }
		
		/// <summary>   The status of the certificate.</summary>
		/// <remarks>  
		/// </remarks>
		public String Status { get { return _Status; }  }
		
		/// <summary>   Whether to accept the certificate.</summary>
		/// <remarks>  
		/// </remarks>
		public bool Accept { 
			get { return _Accept; }
			// A bool defaults to false, so the certificate stays unaccepted unless something sets
			// this.
			set { _Accept = value;}
		
		}
		

	}
}
