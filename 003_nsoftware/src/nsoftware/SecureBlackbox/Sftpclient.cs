/*
 * Event-argument types for SFTP client events, plus an exception class. Each args class keeps its
 * data in internal fields, which code in this assembly fills, and exposes them to handlers through
 * read-only properties. The only members a handler can write are Skip, Cancel, NewPassword,
 * SignedData, Action, and the first class's Charset. These are how a handler's choice becomes
 * visible to whoever holds the args object after the handler runs.
 */
using System;
using System.ComponentModel;
namespace nsoftware.SecureBlackbox {
	#region SftpclientSupercoreInterceptEventArgs
	/// <summary>
	/// Holds an operation number, an id string and an arbitrary object. Unlike the other args
	/// classes, its Charset is a public read-write property.
	/// </summary>
	public class SftpclientSupercoreInterceptEventArgs : EventArgs {
		internal String _charset = null;
		internal String _id = null;
		internal Object _obj = null;
		internal int _opId = 0;
		public int OpId { get { return _opId; } }
		public String Id { get { return _id; } }
		public Object Obj { get { return _obj; } }
		public String Charset {
			get { return _charset; }
			set { _charset = value; }
		}
	}
	#endregion
	#region SftpclientAuthAttemptEventArgs
	public class SftpclientAuthAttemptEventArgs : EventArgs {
		/// <summary>
		/// Charset is internal here and in every later args class, so handlers can neither read nor
		/// change it.
		/// </summary>
		internal String Charset = null;
		internal int _AuthType = 0;
		/// <summary>
		/// AuthType is passed through as a raw int code with no enum attached.
		/// </summary>
		public int AuthType { get { return _AuthType; } }}
	#endregion
	#region SftpclientAuthFailedEventArgs
	public class SftpclientAuthFailedEventArgs : EventArgs {
		internal String Charset = null;
		internal int _AuthType = 0;
		public int AuthType { get { return _AuthType; } }}
	#endregion
	#region SftpclientAuthSucceededEventArgs
	/// <summary>
	/// Carries no data beyond the hidden Charset, so the event itself is the whole message.
	/// </summary>
	public class SftpclientAuthSucceededEventArgs : EventArgs {
		internal String Charset = null;
		}
	#endregion
	#region SftpclientBannerEventArgs
	public class SftpclientBannerEventArgs : EventArgs {
		internal String Charset = null;
		/// <summary>
		/// Text and Language stay raw bytes rather than strings, which leaves any decoding to the
		/// handler.
		/// </summary>
		internal byte[] _Text = null;
		public byte[] Text { get { return _Text; } }
		internal byte[] _Language = null;
		public byte[] Language { get { return _Language; } }}
	#endregion
	#region SftpclientDisconnectEventArgs
	public class SftpclientDisconnectEventArgs : EventArgs {
		internal String Charset = null;
		internal int _CloseReason = 0;
		/// <summary>
		/// CloseReason is a raw int and stays 0 unless assembly code sets it.
		/// </summary>
		public int CloseReason { get { return _CloseReason; } }}
	#endregion
	#region SftpclientErrorEventArgs
	public class SftpclientErrorEventArgs : EventArgs {
		internal String Charset = null;
		internal int _ErrorCode = 0;
		/// <summary>
		/// An int code paired with a free-text Description; either may be left at its default of 0
		/// or null.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }
		internal String _Description = null;
		public String Description { get { return _Description; } }}
	#endregion
	#region SftpclientExternalSignEventArgs
	/// <summary>
	/// OperationId, HashAlgorithm, Pars and Data are read-only inputs, and SignedData is the one
	/// value a handler can supply.
	/// </summary>
	public class SftpclientExternalSignEventArgs : EventArgs {
		internal String Charset = null;
		internal String _OperationId = null;
		public String OperationId { get { return _OperationId; } }
		internal String _HashAlgorithm = null;
		public String HashAlgorithm { get { return _HashAlgorithm; } }
		internal String _Pars = null;
		public String Pars { get { return _Pars; } }
		internal String _Data = null;
		public String Data { get { return _Data; } }
		internal String _SignedData = null;
		/// <summary>
		/// Stays null unless a handler assigns it.
		/// </summary>
		public String SignedData {
			get { return _SignedData; }
			set { _SignedData = value; }
		}
	}
	#endregion
	#region SftpclientFileOperationEventArgs
	/// <summary>
	/// Skip and Cancel both start false. The class neither combines nor checks them, so a handler
	/// may set either flag or both.
	/// </summary>
	public class SftpclientFileOperationEventArgs : EventArgs {
		internal String Charset = null;
		internal int _Operation = 0;
		public int Operation { get { return _Operation; } }
		internal String _RemotePath = null;
		public String RemotePath { get { return _RemotePath; } }
		internal String _LocalPath = null;
		public String LocalPath { get { return _LocalPath; } }
		internal bool _Skip = false;
		public bool Skip {
			get { return _Skip; }
			set { _Skip = value; }
		}
		internal bool _Cancel = false;
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
	#endregion
	#region SftpclientFileOperationResultEventArgs
	/// <summary>
	/// Reports the outcome of an operation, adding ErrorCode and Comment to the operation and path
	/// fields. Cancel is its only writable member.
	/// </summary>
	public class SftpclientFileOperationResultEventArgs : EventArgs {
		internal String Charset = null;
		internal int _Operation = 0;
		public int Operation { get { return _Operation; } }
		internal String _RemotePath = null;
		public String RemotePath { get { return _RemotePath; } }
		internal String _LocalPath = null;
		public String LocalPath { get { return _LocalPath; } }
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }
		internal String _Comment = null;
		public String Comment { get { return _Comment; } }
		internal bool _Cancel = false;
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
	#endregion
	#region SftpclientKnownKeyReceivedEventArgs
	/// <summary>
	/// Gives the key's algorithm, size in bits and SHA-256 fingerprint string, all read-only.
	/// </summary>
	public class SftpclientKnownKeyReceivedEventArgs : EventArgs {
		internal String Charset = null;
		internal String _Algorithm = null;
		public String Algorithm { get { return _Algorithm; } }
		internal int _Bits = 0;
		public int Bits { get { return _Bits; } }
		internal String _FingerprintSHA256 = null;
		public String FingerprintSHA256 { get { return _FingerprintSHA256; } }}
	#endregion
	#region SftpclientListEntryEventArgs
	/// <summary>
	/// Exposes only the entry's file name.
	/// </summary>
	public class SftpclientListEntryEventArgs : EventArgs {
		internal String Charset = null;
		internal String _Filename = null;
		public String Filename { get { return _Filename; } }}
	#endregion
	#region SftpclientNotificationEventArgs
	/// <summary>
	/// Both the event id and its parameter are plain strings with no fixed format here.
	/// </summary>
	public class SftpclientNotificationEventArgs : EventArgs {
		internal String Charset = null;
		internal String _EventID = null;
		public String EventID { get { return _EventID; } }
		internal String _EventParam = null;
		public String EventParam { get { return _EventParam; } }}
	#endregion
	#region SftpclientPasswordChangeRequestEventArgs
	public class SftpclientPasswordChangeRequestEventArgs : EventArgs {
		internal String Charset = null;
		internal String _Prompt = null;
		public String Prompt { get { return _Prompt; } }
		internal String _NewPassword = null;
		/// <summary>
		/// Starts null, so a handler that never sets it leaves NewPassword as null.
		/// </summary>
		public String NewPassword {
			get { return _NewPassword; }
			set { _NewPassword = value; }
		}
		internal bool _Cancel = false;
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
	#endregion
	#region SftpclientPrivateKeyNeededEventArgs
	public class SftpclientPrivateKeyNeededEventArgs : EventArgs {
		internal String Charset = null;
		/// <summary>
		/// Skip starts false and is the only value a handler can set here.
		/// </summary>
		internal bool _Skip = false;
		public bool Skip {
			get { return _Skip; }
			set { _Skip = value; }
		}
	}
	#endregion
	#region SftpclientProgressEventArgs
	/// <summary>
	/// Total and Current are long, so counts beyond the int range fit. Both start at 0, so a
	/// handler computing Current * 100 / Total must guard against a Total of 0.
	/// </summary>
	public class SftpclientProgressEventArgs : EventArgs {
		internal String Charset = null;
		internal long _Total = 0;
		public long Total { get { return _Total; } }
		internal long _Current = 0;
		public long Current { get { return _Current; } }
		internal bool _Cancel = false;
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
	#endregion
	#region SftpclientUnknownKeyReceivedEventArgs
	/// <summary>
	/// Carries the same key details as the known-key args, plus a writable Action.
	/// </summary>
	public class SftpclientUnknownKeyReceivedEventArgs : EventArgs {
		internal String Charset = null;
		internal String _Algorithm = null;
		public String Algorithm { get { return _Algorithm; } }
		internal int _Bits = 0;
		public int Bits { get { return _Bits; } }
		internal String _FingerprintSHA256 = null;
		public String FingerprintSHA256 { get { return _FingerprintSHA256; } }
		internal int _Action = 0;
		/// <summary>
		/// Action starts at 0 and is a raw int that a handler may overwrite.
		/// </summary>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
	}
	#endregion
	#region SecureBlackboxSftpclientException
	[Serializable]
	public class SecureBlackboxSftpclientException : SecureBlackboxException {
		public SecureBlackboxSftpclientException() : base() { }
		public SecureBlackboxSftpclientException(String msg) : base(msg) { }
		public SecureBlackboxSftpclientException(String msg, Exception e) : base(msg, e) { }
		/// <summary>
		/// Internal, so only code in this assembly can build one from a zi.
		/// </summary>
		internal SecureBlackboxSftpclientException(sbx220w.zi e) : base(e) { }
		/// <summary>
		/// Protected constructor used when a serialized instance of this [Serializable] type is
		/// read back.
		/// </summary>
		protected SecureBlackboxSftpclientException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		[System.Security.SecurityCritical]
		override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);
		}
	}
	#endregion
}
