using System;
using App.Transactions;
namespace nsoftware.ZenviRio{

	///<include file='Events.xml' path='docs/type[@name="DepositSSLServerAuthenticationEventArgs"]/doc/*'/>
	public class DepositSSLServerAuthenticationEventArgs : EventArgs {
		
		/// <summary>
		/// The raw certificate data for the server being authenticated.
		/// </summary>
		public byte[] CertEncodedB{
			get{
				return _CertEncodedB;
			}
		}
		/// <summary>
		/// The raw certificate data for the server being authenticated.
		/// </summary>
		public string CertEncoded{
			get{
				// Built from CertEncodedB on every read, using the internally set Charset.
				return CertificateTextEncoder.G(CertEncodedB, Charset);
			}
		}
		
		/// <summary>
		/// The subject of the certificate received.
		/// </summary>
		public string CertSubject{
			get{
				return _CertSubject;
			}
		}
		
		/// <summary>
		/// The issuer of the certificate received.
		/// </summary>
		public string CertIssuer{
			get{
				return _CertIssuer;
			}
		}
		
		/// <summary>
		/// The status of the certificate supplied by the server.
		/// </summary>
		public string Status{
			get{
				return _Status;
			}
		}
		
		///<include file='DepositSSLServerAuthenticationEventArgs_Accept.xml' path='docs/property[@name="Accept"]/doc/*'/>
		public bool Accept {
			get{
				return _Accept;
			}
			set {
				_Accept = value;
			}
		}
		
		/// <summary>
		/// Charset controls how CertEncoded turns the raw bytes into text.
		/// </summary>
		internal string Charset = null;
		
		/// <summary>
		/// The certificate fields are filled internally and are null until then.
		/// </summary>
		internal byte[] _CertEncodedB=null;
		internal string _CertSubject=null;
		internal string _CertIssuer=null;
		internal string _Status=null;
		internal bool _Accept=false;

		/// <summary>
		/// All constructor.
		/// </summary>
		public DepositSSLServerAuthenticationEventArgs(){}
	}
}
