/*
 * Argument classes for Oftpclient events. Each class stores its values in internal fields that
 * code in this assembly fills, and exposes them through public getters. A few properties also have
 * setters: Accept, Filename, Overwrite, ErrorCode and ErrorDescription on accept-file, FileHash on
 * end-response, SendEndResponse on end-transfer, Accept on server authentication, and LocalFile on
 * start-transfer. With these, a handler can change the value the object carries. Each byte-array
 * property has a string twin with no backing field; its getter returns ibe160C.Kb.U applied to the
 * bytes and the instance's Charset, recomputed on every read. Unset fields keep their defaults:
 * null strings and arrays, zero numbers and false flags.
 */
using System;

namespace nsoftware.InEDI {

	// Event Classes
	public class OftpclientAcceptFileEventArgs : EventArgs {
		internal string Charset = null;
		
		#region VirtualFileName property (string) [r]
		internal string _VirtualFileName = null;

		public string VirtualFileName { get {
			return _VirtualFileName;
		} }
		
		#endregion
		
		#region VirtualFileDate property (string) [r]
		internal string _VirtualFileDate = null;

		public string VirtualFileDate { get {
			return _VirtualFileDate;
		} }
		
		#endregion
		
		#region Destination property (string) [r]
		internal string _Destination = null;

		public string Destination { get {
			return _Destination;
		} }
		
		#endregion
		
		#region Originator property (string) [r]
		internal string _Originator = null;

		public string Originator { get {
			return _Originator;
		} }
		
		#endregion
		
		#region Accept property (bool) [rw]
		/// <summary>
		/// Starts false, so unless a handler sets it to true, the object reports the file as not
		/// accepted.
		/// </summary>
		internal bool _Accept = false;

		public bool Accept { get {
			return _Accept;
		}
		set {
				_Accept = value;
		} }
		
		#endregion
		
		#region Filename property (string) [rw]
		/// <summary>
		/// Starts null. A handler may set any string, including an empty one, and it is stored
		/// exactly as given.
		/// </summary>
		internal string _Filename = null;

		public string Filename { get {
			return _Filename;
		}
		set {
				_Filename = value;
		} }
		
		#endregion
		
		#region Overwrite property (bool) [rw]
		/// <summary>
		/// Default false. The setter stores the value without conditions.
		/// </summary>
		internal bool _Overwrite = false;

		public bool Overwrite { get {
			return _Overwrite;
		}
		set {
				_Overwrite = value;
		} }
		
		#endregion
		
		#region ErrorCode property (int) [rw]
		/// <summary>
		/// Writable together with ErrorDescription, so a handler can attach both a code and a text.
		/// Nothing keeps the two consistent; a code of 0 with a non-null description is allowed.
		/// </summary>
		internal int _ErrorCode = 0;

		public int ErrorCode { get {
			return _ErrorCode;
		}
		set {
				_ErrorCode = value;
		} }
		
		#endregion
		
		#region ErrorDescription property (string) [rw]
		internal string _ErrorDescription = null;

		public string ErrorDescription { get {
			return _ErrorDescription;
		}
		set {
				_ErrorDescription = value;
		} }
		
		#endregion
		
	}

	/// <summary>
	/// Holds only a certificate file name (null until filled) and an integer exchange type that
	/// defaults to 0. No range is enforced on the type here.
	/// </summary>
	public class OftpclientCertificateReceivedEventArgs : EventArgs {
		internal string Charset = null;
		
		#region CertificateFileName property (string) [r]
		internal string _CertificateFileName = null;

		public string CertificateFileName { get {
			return _CertificateFileName;
		} }
		
		#endregion
		
		#region CertificateExchangeType property (int) [r]
		/// <summary>
		/// A plain int with no check on its value, so any number filled in internally is passed
		/// through as it is.
		/// </summary>
		internal int _CertificateExchangeType = 0;

		public int CertificateExchangeType { get {
			return _CertificateExchangeType;
		} }
		
		#endregion
		
	}

	/// <summary>
	/// Carries a file's identity, creator, reason code and text, signature and direction. FileHash
	/// is the only member a handler can change.
	/// </summary>
	public class OftpclientEndResponseEventArgs : EventArgs {
		internal string Charset = null;
		
		#region VirtualFileName property (string) [r]
		internal string _VirtualFileName = null;

		public string VirtualFileName { get {
			return _VirtualFileName;
		} }
		
		#endregion
		
		#region VirtualFileDate property (string) [r]
		internal string _VirtualFileDate = null;

		public string VirtualFileDate { get {
			return _VirtualFileDate;
		} }
		
		#endregion
		
		#region Destination property (string) [r]
		internal string _Destination = null;

		public string Destination { get {
			return _Destination;
		} }
		
		#endregion
		
		#region Originator property (string) [r]
		internal string _Originator = null;

		public string Originator { get {
			return _Originator;
		} }
		
		#endregion
		
		#region Creator property (string) [r]
		internal string _Creator = null;

		public string Creator { get {
			return _Creator;
		} }
		
		#endregion
		
		#region ReasonCode property (int) [r]
		internal int _ReasonCode = 0;

		public int ReasonCode { get {
			return _ReasonCode;
		} }
		
		#endregion
		
		#region ReasonText property (string) [r]
		internal string _ReasonText = null;

		public string ReasonText { get {
			return _ReasonText;
		} }
		
		#endregion
		
		#region FileHash property (string) [rw]
		/// <summary>
		/// Unlike FileHash on OftpclientEndTransferEventArgs, this one has a setter, so a handler
		/// can replace the hash held by this object.
		/// </summary>
		internal string _FileHash = null;

		public string FileHash { get {
			return _FileHash;
		}
		set {
				_FileHash = value;
		} }
		
		#endregion
		
		#region Signature property (string) [r]
		internal string _Signature = null;

		public string Signature { get {
			return _Signature;
		} }
		
		#endregion
		
		#region Direction property (int) [r]
		internal int _Direction = 0;

		public int Direction { get {
			return _Direction;
		} }
		
		#endregion
		
	}

	/// <summary>
	/// Reports a finished transfer: direction, local file, the virtual file's identity, reason code
	/// and text, size and hash. All of these are read-only; SendEndResponse is the one exception.
	/// </summary>
	public class OftpclientEndTransferEventArgs : EventArgs {
		internal string Charset = null;
		
		#region Direction property (int) [r]
		internal int _Direction = 0;

		public int Direction { get {
			return _Direction;
		} }
		
		#endregion
		
		#region LocalFile property (string) [r]
		internal string _LocalFile = null;

		public string LocalFile { get {
			return _LocalFile;
		} }
		
		#endregion
		
		#region VirtualFileName property (string) [r]
		internal string _VirtualFileName = null;

		public string VirtualFileName { get {
			return _VirtualFileName;
		} }
		
		#endregion
		
		#region VirtualFileDate property (string) [r]
		internal string _VirtualFileDate = null;

		public string VirtualFileDate { get {
			return _VirtualFileDate;
		} }
		
		#endregion
		
		#region Destination property (string) [r]
		internal string _Destination = null;

		public string Destination { get {
			return _Destination;
		} }
		
		#endregion
		
		#region Originator property (string) [r]
		internal string _Originator = null;

		public string Originator { get {
			return _Originator;
		} }
		
		#endregion
		
		#region ReasonCode property (int) [r]
		internal int _ReasonCode = 0;

		public int ReasonCode { get {
			return _ReasonCode;
		} }
		
		#endregion
		
		#region ReasonText property (string) [r]
		internal string _ReasonText = null;

		public string ReasonText { get {
			return _ReasonText;
		} }
		
		#endregion
		
		#region FileSize property (long) [r]
		/// <summary>
		/// Held as a long, so sizes beyond int.MaxValue (2,147,483,647 bytes) fit. For example,
		/// 3,000,000,000 bytes is stored exactly.
		/// </summary>
		internal long _FileSize = 0;

		public long FileSize { get {
			return _FileSize;
		} }
		
		#endregion
		
		#region FileHash property (string) [r]
		internal string _FileHash = null;

		public string FileHash { get {
			return _FileHash;
		} }
		
		#endregion
		
		#region SendEndResponse property (bool) [rw]
		/// <summary>
		/// The only writable member of this class. It stays false unless a handler sets it.
		/// </summary>
		internal bool _SendEndResponse = false;

		public bool SendEndResponse { get {
			return _SendEndResponse;
		}
		set {
				_SendEndResponse = value;
		} }
		
		#endregion
		
	}

	/// <summary>
	/// ErrorCode defaults to 0 and Description to null when the fields are not filled.
	/// </summary>
	public class OftpclientErrorEventArgs : EventArgs {
		internal string Charset = null;
		
		#region ErrorCode property (int) [r]
		internal int _ErrorCode = 0;

		public int ErrorCode { get {
			return _ErrorCode;
		} }
		
		#endregion
		
		#region Description property (string) [r]
		internal string _Description = null;

		public string Description { get {
			return _Description;
		} }
		
		#endregion
		
	}

	/// <summary>
	/// Direction, command id and command description are plain read-only values. The payload is
	/// available both as raw bytes and as the string Data.
	/// </summary>
	public class OftpclientPITrailEventArgs : EventArgs {
		internal string Charset = null;
		
		#region Direction property (int) [r]
		internal int _Direction = 0;

		public int Direction { get {
			return _Direction;
		} }
		
		#endregion
		
		#region DataB property (byte[]) [r]
		/// <summary>
		/// The getter returns the stored array itself, not a copy. Changes a handler makes to its
		/// elements are seen by Data and by every other holder of the same array.
		/// </summary>
		internal byte[] _DataB = null;

		public byte[] DataB { get {
			return _DataB;
		} }
		
		#endregion
		
		#region Data property (string) [r]
		/// <summary>
		/// Has no backing field: each read calls ibe160C.Kb.U on DataB and Charset. Repeated reads
		/// repeat that call, and a null DataB is passed straight to it.
		/// </summary>
		public string Data { get {
			return ibe160C.Kb.U(DataB, Charset);
		} }

		#endregion
		
		#region CommandId property (int) [r]
		internal int _CommandId = 0;

		public int CommandId { get {
			return _CommandId;
		} }
		
		#endregion
		
		#region CommandDescription property (string) [r]
		internal string _CommandDescription = null;

		public string CommandDescription { get {
			return _CommandDescription;
		} }
		
		#endregion
		
	}

	/// <summary>
	/// Carries the server certificate as bytes and as a string, along with its subject, issuer and
	/// status text. Accept is the only value a handler can change.
	/// </summary>
	public class OftpclientSSLServerAuthenticationEventArgs : EventArgs {
		internal string Charset = null;
		
		#region CertEncodedB property (byte[]) [r]
		/// <summary>
		/// Returned by reference, like DataB. CertEncoded is derived from this array on every read.
		/// </summary>
		internal byte[] _CertEncodedB = null;

		public byte[] CertEncodedB { get {
			return _CertEncodedB;
		} }
		
		#endregion
		
		#region CertEncoded property (string) [r]
		public string CertEncoded { get {
			return ibe160C.Kb.U(CertEncodedB, Charset);
		} }

		#endregion
		
		#region CertSubject property (string) [r]
		internal string _CertSubject = null;

		public string CertSubject { get {
			return _CertSubject;
		} }
		
		#endregion
		
		#region CertIssuer property (string) [r]
		internal string _CertIssuer = null;

		public string CertIssuer { get {
			return _CertIssuer;
		} }
		
		#endregion
		
		#region Status property (string) [r]
		internal string _Status = null;

		public string Status { get {
			return _Status;
		} }
		
		#endregion
		
		#region Accept property (bool) [rw]
		/// <summary>
		/// Starts false, so the object carries a rejection unless a handler sets it to true.
		/// </summary>
		internal bool _Accept = false;

		public bool Accept { get {
			return _Accept;
		}
		set {
				_Accept = value;
		} }
		
		#endregion
		
	}

	/// <summary>
	/// Carries a single read-only status message, which is null if it was never filled.
	/// </summary>
	public class OftpclientSSLStatusEventArgs : EventArgs {
		internal string Charset = null;
		
		#region Message property (string) [r]
		internal string _Message = null;

		public string Message { get {
			return _Message;
		} }
		
		#endregion
		
	}

	/// <summary>
	/// Reports the start of a transfer. LocalFile is the only writable member.
	/// </summary>
	public class OftpclientStartTransferEventArgs : EventArgs {
		internal string Charset = null;
		
		#region Direction property (int) [r]
		internal int _Direction = 0;

		public int Direction { get {
			return _Direction;
		} }
		
		#endregion
		
		#region LocalFile property (string) [rw]
		/// <summary>
		/// Writable here but read-only on the end-transfer and transfer classes, so this is the
		/// only one of the three where a handler can change the local path the object carries.
		/// </summary>
		internal string _LocalFile = null;

		public string LocalFile { get {
			return _LocalFile;
		}
		set {
				_LocalFile = value;
		} }
		
		#endregion
		
		#region VirtualFileName property (string) [r]
		internal string _VirtualFileName = null;

		public string VirtualFileName { get {
			return _VirtualFileName;
		} }
		
		#endregion
		
		#region VirtualFileDate property (string) [r]
		internal string _VirtualFileDate = null;

		public string VirtualFileDate { get {
			return _VirtualFileDate;
		} }
		
		#endregion
		
		#region Destination property (string) [r]
		internal string _Destination = null;

		public string Destination { get {
			return _Destination;
		} }
		
		#endregion
		
		#region Originator property (string) [r]
		internal string _Originator = null;

		public string Originator { get {
			return _Originator;
		} }
		
		#endregion
		
	}

	/// <summary>
	/// Progress data for a transfer: direction, local file, the virtual file's identity, a running
	/// byte count and a text payload.
	/// </summary>
	public class OftpclientTransferEventArgs : EventArgs {
		internal string Charset = null;
		
		#region Direction property (int) [r]
		internal int _Direction = 0;

		public int Direction { get {
			return _Direction;
		} }
		
		#endregion
		
		#region LocalFile property (string) [r]
		internal string _LocalFile = null;

		public string LocalFile { get {
			return _LocalFile;
		} }
		
		#endregion
		
		#region VirtualFileName property (string) [r]
		internal string _VirtualFileName = null;

		public string VirtualFileName { get {
			return _VirtualFileName;
		} }
		
		#endregion
		
		#region VirtualFileDate property (string) [r]
		internal string _VirtualFileDate = null;

		public string VirtualFileDate { get {
			return _VirtualFileDate;
		} }
		
		#endregion
		
		#region Destination property (string) [r]
		internal string _Destination = null;

		public string Destination { get {
			return _Destination;
		} }
		
		#endregion
		
		#region Originator property (string) [r]
		internal string _Originator = null;

		public string Originator { get {
			return _Originator;
		} }
		
		#endregion
		
		#region BytesTransferred property (long) [r]
		/// <summary>
		/// A long, like FileSize, so counts above 2,147,483,647 bytes do not overflow the field.
		/// </summary>
		internal long _BytesTransferred = 0;

		public long BytesTransferred { get {
			return _BytesTransferred;
		} }
		
		#endregion
		
		#region TextB property (byte[]) [r]
		internal byte[] _TextB = null;

		public byte[] TextB { get {
			return _TextB;
		} }
		
		#endregion
		
		#region Text property (string) [r]
		/// <summary>
		/// Computed on each read from TextB and Charset through ibe160C.Kb.U. Nothing is cached
		/// between reads.
		/// </summary>
		public string Text { get {
			return ibe160C.Kb.U(TextB, Charset);
		} }

		#endregion
		
	}

}
