/*
 * Event argument types for Deposit's five events. Deposit's Fire methods fill the internal fields
 * directly, and handlers read them through read-only properties. Only Charset, and Accept on the
 * certificate event, can be written, and Deposit copies Accept back to its caller after the
 * handler returns.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using App.Transactions;
namespace nsoftware.ZenviRio{
		// These Event Classes house the variables and methods connected with the Events for the Deposit class.
		public class DepositErrorEventArgs : EventArgs {
			public string Charset {
				get {
					return _Charset;
				}
				// Setting Charset clears bytEnc so that any encoding derived from an earlier
				// charset is not reused.
				set {
					_Charset = value;
					bytEnc = null;
				}
			}
			internal string _Charset;
			internal System.Text.Encoding bytEnc;
			public int ErrorCode {
				get {
					return _ErrorCode;
				}
			}
			internal int _ErrorCode;
			public string Description {
				get {
					return _Description;
				}
			}
			internal string _Description;
			/// <summary> Constructor for this class.
			/// </summary>
			public DepositErrorEventArgs() {
			}
			
		}
		public class DepositSSLServerAuthenticationEventArgs : EventArgs {
			public string Charset {
				get {
					return _Charset;
				}
				set {
					_Charset = value;
					bytEnc = null;
				}
			}
			internal string _Charset;
			internal System.Text.Encoding bytEnc;
			public byte[] CertEncoded {
				get {
					return _CertEncodedB;
				}
			}
			/// <summary>
			/// Holds the same array reference the caller supplied. No copy is made, so handlers see
			/// that exact array.
			/// </summary>
			internal byte[] _CertEncodedB;
			public string CertSubject {
				get {
					return _CertSubject;
				}
			}
			internal string _CertSubject;
			public string CertIssuer {
				get {
					return _CertIssuer;
				}
			}
			internal string _CertIssuer;
			public string Status {
				get {
					return _Status;
				}
			}
			internal string _Status;
			public bool Accept {
				get {
					return _Accept;
				}
				// Holds the handler's choice. It starts from the caller's accept[0], not from the
				// false initializer, and Deposit copies it back after the handler runs.
				set {
					_Accept = value;
				}
			}
			internal bool _Accept = false;
			/// <summary> Constructor for this class.
			/// </summary>
			public DepositSSLServerAuthenticationEventArgs() {
			}
			
		}
		public class DepositSSLStatusEventArgs : EventArgs {
			public string Charset {
				get {
					return _Charset;
				}
				set {
					_Charset = value;
					bytEnc = null;
				}
			}
			internal string _Charset;
			internal System.Text.Encoding bytEnc;
			public string Message {
				get {
					return _Message;
				}
			}
			internal string _Message;
			/// <summary> Constructor for this class.
			/// </summary>
			public DepositSSLStatusEventArgs() {
			}
			
		}
		public class DepositStatusEventArgs : EventArgs {
			public string Charset {
				get {
					return _Charset;
				}
				set {
					_Charset = value;
					bytEnc = null;
				}
			}
			internal string _Charset;
			internal System.Text.Encoding bytEnc;
			public string Message {
				get {
					return _Message;
				}
			}
			internal string _Message;
			/// <summary> Constructor for this class.
			/// </summary>
			public DepositStatusEventArgs() {
			}
			
		}
		public class DepositWarningEventArgs : EventArgs {
			public string Charset {
				get {
					return _Charset;
				}
				set {
					_Charset = value;
					bytEnc = null;
				}
			}
			internal string _Charset;
			internal System.Text.Encoding bytEnc;
			public int Code {
				get {
					return _Code;
				}
			}
			internal int _Code;
			public string Description {
				get {
					return _Description;
				}
			}
			internal string _Description;
			/// <summary> Constructor for this class.
			/// </summary>
			public DepositWarningEventArgs() {
			}
			
		}
	
	
}
