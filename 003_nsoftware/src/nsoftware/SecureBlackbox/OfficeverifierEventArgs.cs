using System;
using System.Text;
using System.ComponentModel;


namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Licence provider for the Officesigner control. A saved runtime key is tried first; otherwise
	/// a key is fetched and stored in the licence context. Every path that gets past the
	/// null-context check returns a licence object.
	/// </summary>
	internal sealed class OfficesignerExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions)
		{
			int error = 0;
			sbx220w.K lic = null;

			// With no context there is nothing to read or save keys from, so no licence is
			// returned at all (null, not an empty licence).
			if (null == context)
				return null;

			// A saved key is looked up only at run time. In design mode this whole block is
			// skipped and control passes straight to the fetch-and-save path below.
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				// GetSavedLicenseKey can throw SecurityException under restricted permissions. It
				// is swallowed so that key stays null and the method falls through to the second
				// path instead of failing.
				try {
					key = context.GetSavedLicenseKey(type, null);
				}
				catch (System.Security.SecurityException) {}
				if (key != null) {
					// The key gets a trailing '\0' before encoding, so the byte array is one byte
					// longer than the encoded key. Encoding.Default is the machine's ANSI code
					// page, so non-ASCII keys can encode differently on different machines.
					lic = new sbx220w.K(Encoding.Default.GetBytes(key + '\0'));
					// This cast assumes instance is an Officesigner. Any other type throws
					// InvalidCastException, and a null instance fails on the next line.
					Officesigner ctl = (Officesigner)instance;
					// The saved key is copied onto the control so it knows which runtime key it
					// was licensed with.
					ctl.RuntimeLicense = key;
				}
				// lic is always non-null here once a key was found. The return then skips the
				// fetch-and-save path.
				if (lic != null)
					return lic;
			}
			
			// lic is always null at this point, because a non-null lic has already been returned.
			// This block therefore runs in design mode and also at run time when no saved key
			// exists.
			if (lic == null) {
				string key = null;
				try {
					// error is passed by reference but never read afterwards, and any exception is
					// swallowed, leaving key null. A failed fetch just means nothing gets saved.
					key = sbx220w.f.S(811, type, ref error);
				}
				catch (Exception) {}
				// Saving the key into the context allows a later run-time call to find it through
				// GetSavedLicenseKey.
				if (key != null)
					context.SetSavedLicenseKey(type, key);
			}	
			// This licence is built from null, not from the key just fetched. It is returned
			// whether or not a key was found or saved.
			return new sbx220w.K(null);
		}
	}
	/// <summary>
	/// An exception
	/// </summary>
	[Serializable]
	public class SecureBlackboxOfficeverifierException : SecureBlackboxException {
		/// <summary>
		/// The four public and protected constructors mirror the standard Exception set, so this
		/// type can be thrown and wrapped like any other exception.
		/// </summary>
		public SecureBlackboxOfficeverifierException() : base() {
		}
		public SecureBlackboxOfficeverifierException(string msg) : base(msg) {
		}
		public SecureBlackboxOfficeverifierException(string msg, Exception e) : base(msg, e) {
		}
		/// <summary>
		/// This constructor is required for [Serializable] to work. Without it, deserialising the
		/// exception across a remoting or AppDomain boundary throws.
		/// </summary>
		protected SecureBlackboxOfficeverifierException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context) {
		}
		/// <summary>
		/// The attribute matches the security level of the overridden base method. Removing it can
		/// cause a type load failure under the level 2 transparency rules.
		/// </summary>
		[System.Security.SecurityCritical]
		public override void GetObjectData(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context) {
			// No extra fields exist, so only base data is written. Any field added to this class
			// must also be stored here and read back in the serialization constructor.
			base.GetObjectData(info, context);
		}
		/// <summary>
		/// Internal constructor that wraps an internal error object, so component errors surface as
		/// this public exception type.
		/// </summary>
		internal SecureBlackboxOfficeverifierException(sbx220w.zi e) : base(e) {}
	}
	/**
 * <summary>Exposes low-level SuperCore interfaces to an application.</summary>
 * <remarks>Use this event to exchange arbitrary data with the component. You can request certain information by
 * accepting specific object types or expose internal data by creating custom objects. Please contact SecureBlackbox
 * Support if you have any questions in this respect.<br/></remarks>
 */
	public class OfficeverifierSupercoreInterceptEventArgs : System.EventArgs {
		public int OpId {
			get {
				return _opId;
			}
		}
		/// <summary>
		/// The internal fields are filled in by the component before it raises the event. Only
		/// Charset can be changed by the handler.
		/// </summary>
		internal int _opId;
		public string Id {
			get {
				return _id;
			}
		}
		public object Obj {
			get {
				return _obj;
			}
		}
		public string Charset {
			get {
				return _charset;
			}
			// Charset is the only writable member here. The handler may change it, and the
			// component can read the new value back after the event.
			set {
				_charset = value;
			}
		}
		internal string _charset = null;
		internal string _id = null;
		internal object _obj = null;
	}

	/**
 * <summary>Advertises the component's intention to download an absent chain element.</summary>
 * <remarks>This event is fired for all absent chain elements. Use the <b>Location</b> parameter to track network locations and <b>Action</b> to control which of those should actually be downloaded.<br/></remarks>
 */
	public class OfficeverifierChainElementDownloadEventArgs : System.EventArgs {
		public int Kind {
			get {
				return _Kind;
			}
		}
		public string CertRDN {
			get {
				return _CertRDN;
			}
		}
		public string CACertRDN {
			get {
				return _CACertRDN;
			}
		}
		public string Location {
			get {
				return _Location;
			}
		}
		public int Action {
			get {
				return _Action;
			}
			// Action is writable so the handler can decide the download. The component reads it
			// back after the handler returns, and it starts at 0 unless the component sets it
			// first.
			set {
				_Action = value;
			}
		}
		internal string Charset = null;
		internal int _Kind = 0;
		internal string _CertRDN = null;
		internal string _CACertRDN = null;
		internal string _Location = null;
		internal int _Action = 0;
	}

	/**
 * <summary>Marks the absence of a required chain element.</summary>
 * <remarks>The event is fired whenever a chain element is in demand but cannot be found in the component's internal storages. A typical response to such a warning is either loading the required data directly into the internal storage with one of the LoadChainElement methods, or providing the missing data in the Officeverifier.ChainElementDownload event handler.<br/></remarks>
 */
	public class OfficeverifierChainElementNeededEventArgs : System.EventArgs {
		public int Kind {
			get {
				return _Kind;
			}
		}
		public string CertRDN {
			get {
				return _CertRDN;
			}
		}
		public string CACertRDN {
			get {
				return _CACertRDN;
			}
		}
		internal string Charset = null;
		internal int _Kind = 0;
		internal string _CertRDN = null;
		internal string _CACertRDN = null;
	}

	/**
 * <summary>Provides notifications about the downloaded certificates.</summary>
 * <remarks>This event is fired whenever a chain element is downloaded from a remote location.<br/></remarks>
 */
	public class OfficeverifierChainElementStoreEventArgs : System.EventArgs {
		public int Kind {
			get {
				return _Kind;
			}
		}
		public byte[] Body {
			get {
				return _Body;
			}
		}
		public string URI {
			get {
				return _URI;
			}
			// URI is writable by the handler, unlike Kind and Body. The new value is what remains
			// on the object once the handler returns.
			set {
				_URI = value;
			}
		}
		internal string Charset = null;
		internal int _Kind = 0;
		internal byte[] _Body = null;
		internal string _URI = null;
	}

	/**
 * <summary>Provides information about the validity of certification chains.</summary>
 * <remarks>This event is fired each time a chain is processed by the internal chain validation engine.<br/></remarks>
 */
	public class OfficeverifierChainValidatedEventArgs : System.EventArgs {
		public int Index {
			get {
				return _Index;
			}
		}
		public string SubjectRDN {
			get {
				return _SubjectRDN;
			}
		}
		public int ValidationResult {
			get {
				return _ValidationResult;
			}
		}
		public int ValidationDetails {
			get {
				return _ValidationDetails;
			}
		}
		internal string Charset = null;
		internal int _Index = 0;
		internal string _SubjectRDN = null;
		internal int _ValidationResult = 0;
		internal int _ValidationDetails = 0;
	}

	/**
 * <summary>Notifies about the chain validation progress.</summary>
 * <remarks>Chain Validation Procedure performs some validation-related operations, such as downloading chain elements or querying revocation information presence of which has not been pre-configured. Those events are fired when the inner processes requests updates to chain validator's internal state. Altering some events' parameters can drastically change the validation process, refer to the event descriptions for the further information.<br/></remarks>
 */
	public class OfficeverifierChainValidationProgressEventArgs : System.EventArgs {
		public string EventKind {
			get {
				return _EventKind;
			}
		}
		public string CertRDN {
			get {
				return _CertRDN;
			}
		}
		public string CACertRDN {
			get {
				return _CACertRDN;
			}
		}
		public int Action {
			get {
				return _Action;
			}
			// Changing Action here feeds back into the validation process. It defaults to 0 when
			// the component does not set it.
			set {
				_Action = value;
			}
		}
		internal string Charset = null;
		internal string _EventKind = null;
		internal string _CertRDN = null;
		internal string _CACertRDN = null;
		internal int _Action = 0;
	}

	/**
 * <summary>Informs about the loaded file.</summary>
 * <remarks>This event is fired when a file is about to be processed.<br/></remarks>
 */
	public class OfficeverifierDocumentLoadedEventArgs : System.EventArgs {
		public bool Cancel {
			get {
				return _Cancel;
			}
			// Cancel starts false. Setting it to true in the handler is the only way this object
			// carries a decision back.
			set {
				_Cancel = value;
			}
		}
		internal string Charset = null;
		internal bool _Cancel = false;
	}

	/**
 * <summary>Information about an error.</summary>
 * <remarks>Subscribe to this event for notifications about errors occuring in the component.
 * <br/>
 * <br/> This event is fired if an error occurs.<br/></remarks>
 */
	public class OfficeverifierErrorEventArgs : System.EventArgs {
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		public string Description {
			get {
				return _Description;
			}
		}
		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	}

	/**
 * <summary>Provides the component's notifications.</summary>
 * <remarks>This event is fired when a notification arrives.<br/></remarks>
 */
	public class OfficeverifierNotificationEventArgs : System.EventArgs {
		public string EventID {
			get {
				return _EventID;
			}
		}
		public string EventParam {
			get {
				return _EventParam;
			}
		}
		internal string Charset = null;
		internal string _EventID = null;
		internal string _EventParam = null;
	}

	/**
 * <summary>Reports a newly discovered signature.</summary>
 * <remarks>This event is fired whenever a new signature is found. Set the Validation parameters control whether the found signature is subjected for further processing (as it is configured on the component level by default).
 * <br/>
 * <br/> <b>Validation</b> allow you to stop the signature from being validated and the chain built.<br/></remarks>
 */
	public class OfficeverifierSignatureFoundEventArgs : System.EventArgs {
		public int Index {
			get {
				return _Index;
			}
		}
		public string IssuerRDN {
			get {
				return _IssuerRDN;
			}
		}
		/// <summary>
		/// The byte array getters return the stored array itself, not a copy. A handler that
		/// changes its contents changes the data held by this object.
		/// </summary>
		public byte[] SerialNumber {
			get {
				return _SerialNumber;
			}
		}
		public byte[] SubjectKeyID {
			get {
				return _SubjectKeyID;
			}
		}
		public bool CertFound {
			get {
				return _CertFound;
			}
		}
		/// <summary>
		/// Both flags start false in this class. A handler that never writes them leaves whatever
		/// value the component assigned before raising the event.
		/// </summary>
		public bool ValidateSignature {
			get {
				return _ValidateSignature;
			}
			set {
				_ValidateSignature = value;
			}
		}
		public bool ValidateChain {
			get {
				return _ValidateChain;
			}
			set {
				_ValidateChain = value;
			}
		}
		internal string Charset = null;
		internal int _Index = 0;
		internal string _IssuerRDN = null;
		internal byte[] _SerialNumber = null;
		internal byte[] _SubjectKeyID = null;
		internal bool _CertFound = false;
		internal bool _ValidateSignature = false;
		internal bool _ValidateChain = false;
	}

	/**
 * <summary>Reports the newly discovered signature validity.</summary>
 * <remarks>This event is fired whenever a signature validation is complete.<br/></remarks>
 */
	public class OfficeverifierSignatureValidatedEventArgs : System.EventArgs {
		public int Index {
			get {
				return _Index;
			}
		}
		public string IssuerRDN {
			get {
				return _IssuerRDN;
			}
		}
		public byte[] SerialNumber {
			get {
				return _SerialNumber;
			}
		}
		public byte[] SubjectKeyID {
			get {
				return _SubjectKeyID;
			}
		}
		public int ValidationResult {
			get {
				return _ValidationResult;
			}
		}
		internal string Charset = null;
		internal int _Index = 0;
		internal string _IssuerRDN = null;
		internal byte[] _SerialNumber = null;
		internal byte[] _SubjectKeyID = null;
		internal int _ValidationResult = 0;
	}

	/**
 * <summary>Reports a newly discovered timestamp.</summary>
 * <remarks>This event is fired whenever a new timestamp is found. Set the Validation parameters control whether the found timestamp is subjected for further processing (as it is configured on the component level by default).
 * <br/>
 * <br/> <b>Validation</b> allow you to stop the timestamp from being validated and the chain built.<br/></remarks>
 */
	public class OfficeverifierTimestampFoundEventArgs : System.EventArgs {
		public int Index {
			get {
				return _Index;
			}
		}
		public string IssuerRDN {
			get {
				return _IssuerRDN;
			}
		}
		public byte[] SerialNumber {
			get {
				return _SerialNumber;
			}
		}
		public byte[] SubjectKeyID {
			get {
				return _SubjectKeyID;
			}
		}
		public bool CertFound {
			get {
				return _CertFound;
			}
		}
		/// <summary>
		/// These flags follow the same rule as the signature event: they start false here, and
		/// values the handler writes stay on the object after it returns.
		/// </summary>
		public bool ValidateTimestamp {
			get {
				return _ValidateTimestamp;
			}
			set {
				_ValidateTimestamp = value;
			}
		}
		public bool ValidateChain {
			get {
				return _ValidateChain;
			}
			set {
				_ValidateChain = value;
			}
		}
		internal string Charset = null;
		internal int _Index = 0;
		internal string _IssuerRDN = null;
		internal byte[] _SerialNumber = null;
		internal byte[] _SubjectKeyID = null;
		internal bool _CertFound = false;
		internal bool _ValidateTimestamp = false;
		internal bool _ValidateChain = false;
	}

	/**
 * <summary>Reports the newly discovered timestamp validity.</summary>
 * <remarks>This event is fired whenever a timestamp validation is complete.<br/></remarks>
 */
	public class OfficeverifierTimestampValidatedEventArgs : System.EventArgs {
		public int Index {
			get {
				return _Index;
			}
		}
		public string IssuerRDN {
			get {
				return _IssuerRDN;
			}
		}
		public byte[] SerialNumber {
			get {
				return _SerialNumber;
			}
		}
		public byte[] SubjectKeyID {
			get {
				return _SubjectKeyID;
			}
		}
		public string Time {
			get {
				return _Time;
			}
		}
		public int ValidationResult {
			get {
				return _ValidationResult;
			}
		}
		public int ChainValidationResult {
			get {
				return _ChainValidationResult;
			}
		}
		public int ChainValidationDetails {
			get {
				return _ChainValidationDetails;
			}
		}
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

	/**
 * <summary>Notifies the user about the need to select TLS client credentials.</summary>
 * <remarks>This event is fired when a TLS server requests client authentication.
 * <br/> Use the <b>Host</b> and <b>CANames</b> parameters to determine a suitable certificate.<br/></remarks>
 */
	public class OfficeverifierTLSCertNeededEventArgs : System.EventArgs {
		public string Host {
			get {
				return _Host;
			}
		}
		public string CANames {
			get {
				return _CANames;
			}
		}
		internal string Charset = null;
		internal string _Host = null;
		internal string _CANames = null;
	}

	/**
 * <summary>Fired when the server TLS certificate needs to be validated.</summary>
 * <remarks>This event is fired when a TLS handshake protocol has received the TLS server's certificate.
 * <br/> Examine the certificate and perform additional processing here. Depending on the type of that processing, you will want to establish, break, or leave unchanged the TLS level connection.<br/></remarks>
 */
	public class OfficeverifierTLSCertValidateEventArgs : System.EventArgs {
		public string ServerHost {
			get {
				return _ServerHost;
			}
		}
		public string ServerIP {
			get {
				return _ServerIP;
			}
		}
		/// <summary>
		/// Accept starts false. The handler's value is the only result this object carries back
		/// after the server certificate check.
		/// </summary>
		public bool Accept {
			get {
				return _Accept;
			}
			set {
				_Accept = value;
			}
		}
		internal string Charset = null;
		internal string _ServerHost = null;
		internal string _ServerIP = null;
		internal bool _Accept = false;
	}

	/**
 * <summary>Fired after a connection's TLS handshake completes successfully.</summary>
 * <remarks>The event is fired after a TLS connection has been established. At the time of firing, the negotiated properties, such as the protocol version and the used cipher suite, can be queried from the component.<br/></remarks>
 */
	public class OfficeverifierTLSEstablishedEventArgs : System.EventArgs {
		public string Host {
			get {
				return _Host;
			}
		}
		public string Version {
			get {
				return _Version;
			}
		}
		public string Ciphersuite {
			get {
				return _Ciphersuite;
			}
		}
		public byte[] ConnectionId {
			get {
				return _ConnectionId;
			}
		}
		/// <summary>
		/// Abort starts false. It is checked after the handshake has already finished, unlike the
		/// Abort in the handshake-start event.
		/// </summary>
		public bool Abort {
			get {
				return _Abort;
			}
			set {
				_Abort = value;
			}
		}
		internal string Charset = null;
		internal string _Host = null;
		internal string _Version = null;
		internal string _Ciphersuite = null;
		internal byte[] _ConnectionId = null;
		internal bool _Abort = false;
	}

	/**
 * <summary>Fired when a connection is about to be shut down.</summary>
 * <remarks>This event is fired upon the receipt of a TLS CloseNotify message indicating the orderly shutdown of a TLS connection. After this event has fired, the connection will be shut down.<br/></remarks>
 */
	public class OfficeverifierTLSShutdownEventArgs : System.EventArgs {
		public string Host {
			get {
				return _Host;
			}
		}
		internal string Charset = null;
		internal string _Host = null;
	}

	/**
 * <summary>Fired when the connection enters the TLS handshake phase.</summary>
 * <remarks>This event is fired at the beginning of a TLS handshake. Use this event to discover early in the TLS handshake if the server refuses the connection due to a certain cipher being requested.
 * <br/>
 * <br/> Setting <b>Abort</b> to <i>true</i> will break the TLS handshake.<br/></remarks>
 */
	public class OfficeverifierTLSHandshakeEventArgs : System.EventArgs {
		public string Host {
			get {
				return _Host;
			}
		}
		public bool Abort {
			get {
				return _Abort;
			}
			// Abort starts false, and setting it to true here breaks the handshake before it
			// completes.
			set {
				_Abort = value;
			}
		}
		internal string Charset = null;
		internal string _Host = null;
		internal bool _Abort = false;
	}
}
