/*
 * Supplies component licensing and the public types a SOAP signature verifier uses to report its
 * work. The license provider looks up a saved license key at run time and records a key in the
 * license context otherwise. The exception class carries verifier errors, including across
 * serialization. Each event-args class exposes read-only values through getters over internal
 * fields that the component fills in. Writable properties let a handler put a value into the args
 * object before the event returns.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using sbx220w;

namespace nsoftware.SecureBlackbox {
	#region Static Class
	internal sealed class SoapsignerExtraValues : LicenseProvider {
		/// <summary>
		/// A null context yields null. In runtime mode a saved key wins and is returned at once. In
		/// any other mode, or when no saved key is found, a key is fetched through f.S, stored in
		/// the context if present, and an empty K is returned.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			int res = 0;

			K key = null;

			if (null == context) {
				 return null;
			}
			// Saved keys are only read in runtime mode. In design-time mode the code goes straight
			// to fetching and saving a key.
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				 String rk;
				 {
					 rk = null;
					 // A SecurityException from reading the saved key is swallowed, so a host that
					 // denies access falls through to the fetch-and-save path instead of failing.
					 try {
						 rk = context.GetSavedLicenseKey(type, null);
					 }
					 catch(System.Security.SecurityException) { }
					 if (null != rk) {
						 // The key string gets a trailing NUL before encoding with the system
						 // default encoding. For example, "ab" becomes the three bytes 0x61 0x62
						 // 0x00.
						 key = new K(System.Text.Encoding.Default.GetBytes(rk + '\0'));
						 // The instance is cast to Soapsigner without a type check, so an instance
						 // of another type throws InvalidCastException here. A null instance
						 // throws NullReferenceException on the next line.
						 Soapsigner signer = (Soapsigner)instance;
						 // The raw string, without the appended NUL, is copied onto the component
						 // so it keeps the key it was licensed with.
						 signer.RuntimeLicense = rk;
					 }
					 if (null != key) {
						 return key;
					 }
				 }
			}
			if (null == key) {
				 String savedKey;
				 {
					 savedKey = null;
					 try {
						 // The value 923 and the ref counter res are passed to f.S as they stand.
						 // Any exception from this call is swallowed, leaving savedKey null.
						 savedKey = f.S(923, type, ref res);
					 }
					 catch(Exception) { }
					 // The context is updated only when a key was actually produced. Otherwise it
					 // keeps whatever it held before.
					 if (null != savedKey) {
						 context.SetSavedLicenseKey(type, savedKey);
					 }
				 }
				 // This path always returns a non-null license object, even when no key was found
				 // or saved, so callers never receive null here unless the context was null.
				 return new K(null);
			}
			return key;
		}
		#endregion
	}

	#region Exception
	/// <summary>
	/// Marked serializable so the exception can cross serialization boundaries. This relies on the
	/// protected constructor and GetObjectData below.
	/// </summary>
	[Serializable()]
	public class SecureBlackboxSoapverifierException: SecureBlackboxException
	{
		public SecureBlackboxSoapverifierException() : base() {}
		public SecureBlackboxSoapverifierException(string msg) : base(msg) {}
		public SecureBlackboxSoapverifierException(string msg, Exception e) : base(msg, e) {}
		/// <summary>
		/// Deserialization constructor. It leaves restoring all state to the base class.
		/// </summary>
		protected SecureBlackboxSoapverifierException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		/// <summary>
		/// Overrides only to carry the SecurityCritical attribute. It adds no fields of its own to
		/// the serialization data.
		/// </summary>
		[System.Security.SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Wraps an internal zi value by passing it to the base class constructor.
		/// </summary>
		internal SecureBlackboxSoapverifierException(zi e) : base(e) { }
	}
	#endregion

	#region EventArg classes

	/// <summary>
	/// Unlike the other args classes, Charset here is public and writable. OpId, Id and Obj stay
	/// read-only.
	/// </summary>
	public class SoapverifierSupercoreInterceptEventArgs : EventArgs {
		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public object Obj { get { return _obj; } }

		public string Charset { get { return _charset; } set { _charset = value; } }

		internal int _opId;
		internal string _charset = null;
		internal string _id = null;
		internal object _obj = null;
	}

	public class SoapverifierChainElementDownloadEventArgs : EventArgs {
		public int Kind { get { return _Kind; } }
		public string CertRDN { get { return _CertRDN; } }
		public string CACertRDN { get { return _CACertRDN; } }
		public string Location { get { return _Location; } }
		/// <summary>
		/// Writable, so a handler can set the int the component finds in this object after the
		/// download event.
		/// </summary>
		public int Action { get { return _Action; }
			set { _Action = value; } }

		/// <summary>
		/// Charset is internal and defaults to null. Of all the classes in this file,
		/// SoapverifierSupercoreInterceptEventArgs is the only one that makes it public.
		/// </summary>
		internal string Charset = null;
		internal int _Kind = 0;
		internal string _CertRDN = null;
		internal string _CACertRDN = null;
		internal string _Location = null;
		internal int _Action = 0;
	}

	public class SoapverifierChainElementNeededEventArgs : EventArgs {
		public int Kind { get { return _Kind; } }
		public string CertRDN { get { return _CertRDN; } }
		public string CACertRDN { get { return _CACertRDN; } }

		internal string Charset = null;
		internal int _Kind = 0;
		internal string _CertRDN = null;
		internal string _CACertRDN = null;
	}

	public class SoapverifierChainElementStoreEventArgs : EventArgs {
		public int Kind { get { return _Kind; } }
		public byte[] Body { get { return _Body; } }
		/// <summary>
		/// URI is writable, while Kind and Body are read-only. Body hands out the internal array
		/// itself, so changes to its contents are visible through the args object.
		/// </summary>
		public string URI { get { return _URI; }
			set { _URI = value; } }

		internal string Charset = null;
		internal int _Kind = 0;
		internal byte[] _Body = null;
		internal string _URI = null;
	}

	public class SoapverifierChainValidatedEventArgs : EventArgs {
		public int Index { get { return _Index; } }
		public string SubjectRDN { get { return _SubjectRDN; } }
		/// <summary>
		/// ValidationResult and ValidationDetails are kept as plain ints with no range checks.
		/// </summary>
		public int ValidationResult { get { return _ValidationResult; } }
		public int ValidationDetails { get { return _ValidationDetails; } }

		internal string Charset = null;
		internal int _Index = 0;
		internal string _SubjectRDN = null;
		internal int _ValidationResult = 0;
		internal int _ValidationDetails = 0;
	}

	public class SoapverifierChainValidationProgressEventArgs : EventArgs {
		public string EventKind { get { return _EventKind; } }
		public string CertRDN { get { return _CertRDN; } }
		public string CACertRDN { get { return _CACertRDN; } }
		/// <summary>
		/// Writable in the same way as the download event's Action, so a handler can set it per
		/// progress step.
		/// </summary>
		public int Action { get { return _Action; }
			set { _Action = value; } }

		internal string Charset = null;
		internal string _EventKind = null;
		internal string _CertRDN = null;
		internal string _CACertRDN = null;
		internal int _Action = 0;
	}

	public class SoapverifierErrorEventArgs : EventArgs {
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }

		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	}

	public class SoapverifierMessageLoadedEventArgs : EventArgs {
		/// <summary>
		/// Defaults to false. A handler sets it to true to put a cancel request in the args object.
		/// </summary>
		public bool Cancel { get { return _Cancel; }
			set { _Cancel = value; } }

		internal string Charset = null;
		internal bool _Cancel = false;
	}

	public class SoapverifierNotificationEventArgs : EventArgs {
		public string EventID { get { return _EventID; } }
		public string EventParam { get { return _EventParam; } }

		internal string Charset = null;
		internal string _EventID = null;
		internal string _EventParam = null;
	}

	public class SoapverifierResolveReferenceEventArgs : EventArgs {
		public int ReferenceIndex { get { return _ReferenceIndex; } }
		public string URI { get { return _URI; } }

		internal string Charset = null;
		internal int _ReferenceIndex = 0;
		internal string _URI = null;
	}

	public class SoapverifierSignatureFoundEventArgs : EventArgs {
		public int Index { get { return _Index; } }
		public string IssuerRDN { get { return _IssuerRDN; } }
		public byte[] SerialNumber { get { return _SerialNumber; } }
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		public bool CertFound { get { return _CertFound; } }
		/// <summary>
		/// ValidateSignature and ValidateChain both start false unless the component sets them
		/// before raising the event. A handler can change either one independently.
		/// </summary>
		public bool ValidateSignature { get { return _ValidateSignature; }
			set { _ValidateSignature = value; } }
		public bool ValidateChain { get { return _ValidateChain; }
			set { _ValidateChain = value; } }

		internal string Charset = null;
		internal int _Index = 0;
		internal string _IssuerRDN = null;
		internal byte[] _SerialNumber = null;
		internal byte[] _SubjectKeyID = null;
		internal bool _CertFound = false;
		internal bool _ValidateSignature = false;
		internal bool _ValidateChain = false;
	}

	public class SoapverifierSignatureValidatedEventArgs : EventArgs {
		public int Index { get { return _Index; } }
		public string IssuerRDN { get { return _IssuerRDN; } }
		public byte[] SerialNumber { get { return _SerialNumber; } }
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		public int ValidationResult { get { return _ValidationResult; } }

		internal string Charset = null;
		internal int _Index = 0;
		internal string _IssuerRDN = null;
		internal byte[] _SerialNumber = null;
		internal byte[] _SubjectKeyID = null;
		internal int _ValidationResult = 0;
	}

	public class SoapverifierTimestampFoundEventArgs : EventArgs {
		public int Index { get { return _Index; } }
		public string IssuerRDN { get { return _IssuerRDN; } }
		public byte[] SerialNumber { get { return _SerialNumber; } }
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		public bool CertFound { get { return _CertFound; } }
		/// <summary>
		/// Same pattern as SignatureFound, but the handler's choice covers the timestamp and its
		/// chain.
		/// </summary>
		public bool ValidateTimestamp { get { return _ValidateTimestamp; }
			set { _ValidateTimestamp = value; } }
		public bool ValidateChain { get { return _ValidateChain; }
			set { _ValidateChain = value; } }

		internal string Charset = null;
		internal int _Index = 0;
		internal string _IssuerRDN = null;
		internal byte[] _SerialNumber = null;
		internal byte[] _SubjectKeyID = null;
		internal bool _CertFound = false;
		internal bool _ValidateTimestamp = false;
		internal bool _ValidateChain = false;
	}

	public class SoapverifierTimestampValidatedEventArgs : EventArgs {
		public int Index { get { return _Index; } }
		public string IssuerRDN { get { return _IssuerRDN; } }
		public byte[] SerialNumber { get { return _SerialNumber; } }
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		/// <summary>
		/// Time is passed as a string, not a DateTime, so no parsing or time-zone conversion
		/// happens in this class.
		/// </summary>
		public string Time { get { return _Time; } }
		public int ValidationResult { get { return _ValidationResult; } }
		public int ChainValidationResult { get { return _ChainValidationResult; } }
		public int ChainValidationDetails { get { return _ChainValidationDetails; } }

		internal string Charset = null;
		internal int _Index = 0;
		internal string _IssuerRDN = null;
		internal byte[] _SerialNumber = null;
		internal byte[] _SubjectKeyID = null;
		internal string _Time = null;
		internal int _ValidationResult = 0;
		internal int _ChainValidationResult = 0;
		internal int _ChainValidationDetails = 0;
	}

	public class SoapverifierTLSCertNeededEventArgs : EventArgs {
		public string Host { get { return _Host; } }
		public string CANames { get { return _CANames; } }

		internal string Charset = null;
		internal string _Host = null;
		internal string _CANames = null;
	}

	public class SoapverifierTLSCertValidateEventArgs : EventArgs {
		public string ServerHost { get { return _ServerHost; } }
		public string ServerIP { get { return _ServerIP; } }
		/// <summary>
		/// Accept defaults to false, so the stored value stays false unless the component or a
		/// handler sets it to true.
		/// </summary>
		public bool Accept { get { return _Accept; }
			set { _Accept = value; } }

		internal string Charset = null;
		internal string _ServerHost = null;
		internal string _ServerIP = null;
		internal bool _Accept = false;
	}

	public class SoapverifierTLSEstablishedEventArgs : EventArgs {
		public string Host { get { return _Host; } }
		public string Version { get { return _Version; } }
		public string Ciphersuite { get { return _Ciphersuite; } }
		public Byte[] ConnectionId { get { return _ConnectionId; } }
		/// <summary>
		/// Abort defaults to false. A handler sets it to true to mark the established connection
		/// for abort.
		/// </summary>
		public bool Abort { get { return _Abort; }
			set { _Abort = value; } }

		internal string Charset = null;
		internal string _Host = null;
		internal string _Version = null;
		internal string _Ciphersuite = null;
		internal Byte[] _ConnectionId = null;
		internal bool _Abort = false;
	}

	public class SoapverifierTLSHandshakeEventArgs : EventArgs {
		public string Host { get { return _Host; } }
		/// <summary>
		/// Like TLSEstablished, Abort starts false and is the only value a handler can write.
		/// </summary>
		public bool Abort { get { return _Abort; }
			set { _Abort = value; } }

		internal string Charset = null;
		internal string _Host = null;
		internal bool _Abort = false;
	}

	/// <summary>
	/// Carries only the host name. Nothing in it is writable by a handler.
	/// </summary>
	public class SoapverifierTLSShutdownEventArgs : EventArgs {
		public string Host { get { return _Host; } }

		internal string Charset = null;
		internal string _Host = null;
	}
	#endregion
}
