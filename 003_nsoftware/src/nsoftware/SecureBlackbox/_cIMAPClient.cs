/*
 * Event-argument classes that carry data for IMAP client events, such as authentication, commands
 * and replies, mailbox listing, progress and TLS. Each class keeps its values in internal fields,
 * which code in this assembly fills. Most values are exposed through getter-only properties, so a
 * handler can only read them. A few properties also have setters (Charset on the intercept
 * arguments, plus TryAgain, Cancel, Accept and Abort), so a handler can write a value into the
 * same object, where internal code can read it after the handler returns. Every class except the
 * intercept and async-completed ones also holds an internal Charset field with no public accessor.
 */
using System;
using Core;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox
{
#region EventArg Classes
	/// <summary>
	/// Unlike the other classes, Charset here is a public, settable property backed by _charset,
	/// while OpId, Id and Obj are read-only.
	/// </summary>
	public class IMAPClientSupercoreInterceptEventArgs : EventArgs
	{
		internal string _charset;
		public string Charset { get { return _charset; }
			set { _charset = value; }
		}
		internal int _opId;
		public int OpId { get { return _opId; } }
		internal string _id;
		public string Id { get { return _id; } }
		internal object _obj;
		public object Obj { get { return _obj; } }
	}
	public class IMAPClientAuthFailedEventArgs : EventArgs
	{
		/// <summary>
		/// Has no public accessor, so event handlers cannot read or change it; the same holds in
		/// each class below that declares Charset this way.
		/// </summary>
		internal string Charset;
		internal string _Auth;
		public string Auth { get { return _Auth; } }
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _ErrorMessage;
		public string ErrorMessage { get { return _ErrorMessage; } }
		internal string _ServerReply;
		public string ServerReply { get { return _ServerReply; } }
		/// <summary>
		/// Settable by the handler; the setter stores straight into _TryAgain, so internal code can
		/// read the handler's choice from this field.
		/// </summary>
		internal bool _TryAgain;
		public bool TryAgain { get { return _TryAgain; }
			set { _TryAgain = value; }
		}
	}
	public class IMAPClientAuthStartEventArgs : EventArgs
	{
		internal string Charset;
		internal string _UsableAuths;
		public string UsableAuths { get { return _UsableAuths; } }
	}
	public class IMAPClientAuthSucceededEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Auth;
		public string Auth { get { return _Auth; } }
	}
	public class IMAPClientCommandEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Cmd;
		public string Cmd { get { return _Cmd; } }
	}
	public class IMAPClientCommandDataEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Cmd;
		public string Cmd { get { return _Cmd; } }
		internal string _Data;
		public string Data { get { return _Data; } }
	}
	public class IMAPClientCommandReplyEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Cmd;
		public string Cmd { get { return _Cmd; } }
		internal string _Reply;
		public string Reply { get { return _Reply; } }
	}
	public class IMAPClientCommandReplyDataEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Cmd;
		public string Cmd { get { return _Cmd; } }
		internal string _Data;
		public string Data { get { return _Data; } }
	}
	public class IMAPClientErrorEventArgs : EventArgs
	{
		internal string Charset;
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description;
		public string Description { get { return _Description; } }
	}
	public class IMAPClientMailboxFoundEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Name;
		public string Name { get { return _Name; } }
		internal string _Delimiter;
		public string Delimiter { get { return _Delimiter; } }
		/// <summary>
		/// Exposed as a raw int; handlers get the number exactly as stored in the field.
		/// </summary>
		internal int _Attributes;
		public int Attributes { get { return _Attributes; } }
	}
	public class IMAPClientMailboxInfoEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Name;
		public string Name { get { return _Name; } }
		internal int _TotalMessages;
		public int TotalMessages { get { return _TotalMessages; } }
		internal int _RecentMessages;
		public int RecentMessages { get { return _RecentMessages; } }
		internal int _UnseenMessages;
		public int UnseenMessages { get { return _UnseenMessages; } }
		internal int _NextUID;
		public int NextUID { get { return _NextUID; } }
		internal int _UIDValidity;
		public int UIDValidity { get { return _UIDValidity; } }
	}
	public class IMAPClientNotificationEventArgs : EventArgs
	{
		internal string Charset;
		internal string _EventID;
		public string EventID { get { return _EventID; } }
		internal string _EventParam;
		public string EventParam { get { return _EventParam; } }
	}
	public class IMAPClientProgressEventArgs : EventArgs
	{
		internal string Charset;
		/// <summary>
		/// Total and Current are long, so counts above int.MaxValue (2,147,483,647) fit without
		/// overflow.
		/// </summary>
		internal long _Total;
		public long Total { get { return _Total; } }
		internal long _Current;
		public long Current { get { return _Current; } }
		/// <summary>
		/// Settable by the handler; the value written lands in _Cancel, where internal code can
		/// read it.
		/// </summary>
		internal bool _Cancel;
		public bool Cancel { get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
	public class IMAPClientTLSCertNeededEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Host;
		public string Host { get { return _Host; } }
		internal string _CANames;
		public string CANames { get { return _CANames; } }
	}
	public class IMAPClientTLSCertValidateEventArgs : EventArgs
	{
		internal string Charset;
		internal string _ServerHost;
		public string ServerHost { get { return _ServerHost; } }
		internal string _ServerIP;
		public string ServerIP { get { return _ServerIP; } }
		/// <summary>
		/// Settable by the handler; the value written lands in _Accept.
		/// </summary>
		internal bool _Accept;
		public bool Accept { get { return _Accept; }
			set { _Accept = value; }
		}
	}
	public class IMAPClientTLSEstablishedEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Host;
		public string Host { get { return _Host; } }
		internal string _Version;
		public string Version { get { return _Version; } }
		internal string _Ciphersuite;
		public string Ciphersuite { get { return _Ciphersuite; } }
		internal byte[] _ConnectionId;
		/// <summary>
		/// The getter returns the stored array reference itself, not a copy, so a handler that
		/// changes its elements changes _ConnectionId too.
		/// </summary>
		public byte[] ConnectionId { get { return _ConnectionId; } }
		/// <summary>
		/// Settable by the handler; the value written lands in _Abort.
		/// </summary>
		internal bool _Abort;
		public bool Abort { get { return _Abort; }
			set { _Abort = value; }
		}
	}
	public class IMAPClientTLSHandshakeEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Host;
		public string Host { get { return _Host; } }
		/// <summary>
		/// Same pattern as the Abort property in the established-connection arguments: the
		/// handler's value is stored in _Abort.
		/// </summary>
		internal bool _Abort;
		public bool Abort { get { return _Abort; }
			set { _Abort = value; }
		}
	}
	public class IMAPClientTLSPSKEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Host;
		public string Host { get { return _Host; } }
		internal string _Hint;
		public string Hint { get { return _Hint; } }
	}
	public class IMAPClientTLSShutdownEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Host;
		public string Host { get { return _Host; } }
	}
	/// <summary>
	/// The only class in this group with no Charset field, public or internal; it carries just an
	/// error code and a description.
	/// </summary>
	public class IMAPClientAsyncCompletedEventArgs : EventArgs
	{
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description;
		public string Description { get { return _Description; } }
	}
#endregion
}
