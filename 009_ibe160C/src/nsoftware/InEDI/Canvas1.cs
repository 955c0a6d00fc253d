/*
 * Defines the event-argument objects for an AS2 sender's connect, disconnect, transfer, header,
 * cookie, log, error and TLS events. Each class exposes public getters backed by internal fields,
 * which code in this assembly fills in before raising the event. Byte-array fields have a matching
 * string property that decodes the bytes through ibe160C.Kb.U with the instance's internal Charset
 * on every read. Charset starts as null. Only the server-authentication class has a setter, on
 * Accept, so a handler can write a value that the raiser reads back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;


namespace nsoftware.InEDI {
	public class As2senderConnectedEventArgs : System.EventArgs {
		/// <summary>
		/// Internal, so only this assembly can assign it; it stays null until assigned.
		/// </summary>
		internal string Charset = null;
		
		public int StatusCode {
			get { return _StatusCode; }
		}
		/// <summary>
		/// Internal rather than private so the assembly can fill it while callers see only the
		/// getter.
		/// </summary>
		internal int _StatusCode;

		public string Description {
			get { return _Description; }
		}
		internal string _Description;
		
		public As2senderConnectedEventArgs()  {}
	}

	public class As2senderDisconnectedEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal int _StatusCode;

		public string Description {
			get { return _Description; }
		}
		internal string _Description;
		
		public As2senderDisconnectedEventArgs()  {}
	}

	public class As2senderEndTransferEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public int Direction {
			get { return _Direction; }
		}
		internal int _Direction;
		
		public As2senderEndTransferEventArgs()  {}
	}

	public class As2senderErrorEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal int _ErrorCode;

		public string Description {
			get { return _Description; }
		}
		internal string _Description;
		
		public As2senderErrorEventArgs()  {}
	}

	public class As2senderHeaderEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public string Field {
			get { return _Field; }
		}
		internal string _Field;

		public string Value {
			get { return _Value; }
		}
		internal string _Value;
		
		public As2senderHeaderEventArgs()  {}
	}

	public class As2senderLogEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public string LogType {
			get { return _LogType; }
		}
		internal string _LogType;

		/// <summary>
		/// Returns the stored array itself, so changes a handler makes to its contents are seen by
		/// every later reader.
		/// </summary>
		public byte[] LogMessageB {
			get { return _LogMessageB; }
		}
		internal byte[] _LogMessageB;

		/// <summary>
		/// Recomputed from LogMessageB and Charset on each read, so assigning Charset later changes
		/// the text returned.
		/// </summary>
		public string LogMessage {
			get { return ibe160C.Kb.U(LogMessageB, Charset); }
		}
		
		public As2senderLogEventArgs()  {}
	}

	public class As2senderSetCookieEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public string Name {
			get { return _Name; }
		}
		internal string _Name;

		public string Value {
			get { return _Value; }
		}
		internal string _Value;

		public string Expires {
			get { return _Expires; }
		}
		internal string _Expires;

		public string Domain {
			get { return _Domain; }
		}
		internal string _Domain;

		public string Path {
			get { return _Path; }
		}
		internal string _Path;

		public bool Secure {
			get { return _Secure; }
		}
		/// <summary>
		/// Defaults to false when the raiser never assigns it.
		/// </summary>
		internal bool _Secure;
		
		public As2senderSetCookieEventArgs()  {}
	}

	public class As2senderSSLServerAuthenticationEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public byte[] CertEncodedB {
			get { return _CertEncodedB; }
		}
		internal byte[] _CertEncodedB;

		/// <summary>
		/// Decodes CertEncodedB with Charset each time it is read, like LogMessage.
		/// </summary>
		public string CertEncoded {
			get { return ibe160C.Kb.U(CertEncodedB, Charset); }
		}

		public string CertSubject {
			get { return _CertSubject; }
		}
		internal string _CertSubject;

		public string CertIssuer {
			get { return _CertIssuer; }
		}
		internal string _CertIssuer;

		public string Status {
			get { return _Status; }
		}
		internal string _Status;

		/// <summary>
		/// The only writable property in these classes; the raiser sees the last value any handler
		/// wrote.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		/// <summary>
		/// Starts false unless the raiser sets it before raising the event.
		/// </summary>
		internal bool _Accept;
		
		public As2senderSSLServerAuthenticationEventArgs()  {}
	}

	public class As2senderSSLStatusEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public string Message {
			get { return _Message; }
		}
		internal string _Message;
		
		public As2senderSSLStatusEventArgs()  {}
	}

	public class As2senderStartTransferEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public int Direction {
			get { return _Direction; }
		}
		internal int _Direction;
		
		public As2senderStartTransferEventArgs()  {}
	}

	public class As2senderTransferEventArgs : System.EventArgs {
		internal string Charset = null;
		
		public int Direction {
			get { return _Direction; }
		}
		internal int _Direction;

		public long BytesTransferred {
			get { return _BytesTransferred; }
		}
		/// <summary>
		/// A long, so counts above int.MaxValue (2,147,483,647) still fit.
		/// </summary>
		internal long _BytesTransferred;

		public int PercentDone {
			get { return _PercentDone; }
		}
		/// <summary>
		/// Filled by the raiser as given; no range check is applied here.
		/// </summary>
		internal int _PercentDone;

		public byte[] TextB {
			get { return _TextB; }
		}
		internal byte[] _TextB;

		/// <summary>
		/// Same decode-on-read pattern as LogMessage, applied to TextB.
		/// </summary>
		public string Text {
			get { return ibe160C.Kb.U(TextB, Charset); }
		}
		
		public As2senderTransferEventArgs()  {}
	}
}
