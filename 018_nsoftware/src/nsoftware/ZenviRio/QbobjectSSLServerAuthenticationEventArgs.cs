using System;
using System.Drawing.Design;
using System.IO;
using System.Diagnostics;

namespace nsoftware.ZenviRio {
	/// <summary>The parameters pertaining to the server authentication process.</summary>
	public class QbobjectSSLServerAuthenticationEventArgs : EventArgs {

		private byte[] _CertEncodedBuffer = null;
		private int _CertEncodedL;
		private byte[] __CertEncoded;
		private String __CertSubject;
		private String __CertIssuer;
		private String __Status;
		private bool __Accept;

		public byte[] _CertEncodedB {
			get { return __CertEncoded; }
			set { __CertEncoded = value;}
		}
		/// <summary>The certificate being presented by the server upon authentication.</summary>					
		public object CertEncoded {
			// Returns a stream over a copy, so a handler reading or writing it leaves
			// _CertEncodedB unchanged. Returns null when no certificate bytes are set.
			get { 
				if(__CertEncoded == null)
					return null;

				byte[] __ret = new byte[__CertEncoded.Length];
				Array.Copy(__CertEncoded, __ret, __CertEncoded.Length);
				MemoryStream s = new MemoryStream(__ret);
				return s; 
			}
			set {
				if (value == null) {
					_CertEncodedL = 0;
					return;
				}
				// Reads Length bytes from the current position, then rewinds to 0. A non-Stream or
				// unseekable value ends in the catch, and the exception goes only to Debug output.
				try {
					_CertEncodedL = (int) ((Stream)value).Length;
					_CertEncodedBuffer = new byte[_CertEncodedL];

					__CertEncoded = _CertEncodedBuffer;
					((Stream)value).Read(__CertEncoded, 0, _CertEncodedL);
					((Stream)value).Seek(0, SeekOrigin.Begin);
				} catch (Exception ex) {
					Debug.WriteLine(ex.StackTrace);
				}
			}
		}
		/// <summary>The subject of the certificate presented by the server.</summary>
		public string _CertSubject {
			get { return __CertSubject; }
			set { __CertSubject = value; }
		}
		/// <summary>The issuer of the certificate presented by the server.</summary>
		public string _CertIssuer {
			get { return __CertIssuer; }
			set { __CertIssuer = value; }
		}
		/// <summary>The status of the certificate presented by the server.</summary>
		public string _Status {
			get { return __Status; }
			set { __Status = value; }
		}
		/// <summary>Indicates whether to accept the certificate or not.</summary>
		public bool _Accept {
			get { return __Accept; }
			set { __Accept = value; }
		}
		#region Other Properties
		internal string Charset;
		internal string Language {
			// Reconverts only the subject, issuer and status that are already set. Set those
			// before Language.
			set {
				Charset = ZenviRioUtils.GetCharset(value);
				if(__CertSubject != null) {
					__CertSubject = ZenviRioUtils.ConvertString(__CertSubject, Charset);
				}
				if(__CertIssuer != null) {
					__CertIssuer = ZenviRioUtils.ConvertString(__CertIssuer, Charset);
				}
				if(__Status != null) {
					__Status = ZenviRioUtils.ConvertString(__Status, Charset);
				}
			}
		}
		#endregion
	}
}
