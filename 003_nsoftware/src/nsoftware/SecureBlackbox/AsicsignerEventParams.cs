/*
 * Event-argument classes for a verifier component's events, each holding its values in internal
 * fields that code in the same assembly fills before a handler sees the object. Input values are
 * exposed through get-only properties. The few settable properties (Action, Cancel, Accept, Abort,
 * URI, ValidateSignature, ValidateChain, ValidateTimestamp, and Charset on the first class) write
 * back into those same internal fields, so assembly code can read a handler's choice from them
 * after the handler returns. Every field starts as null, 0 or false, and a handler sees that
 * default for any value that was not filled in.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Carries an operation number, an id string and an arbitrary object, all read-only to
	/// handlers; here Charset is a public read-write property, while every later class keeps
	/// Charset as an internal field that handlers cannot reach.
	/// </summary>
	public class AsicverifierSupercoreInterceptEventArgs : EventArgs
	{    
        /// <summary>
        /// Internal so assembly code can set it directly; OpId reads 0 if it was never assigned.
        /// </summary>
        internal int _opId;
		public int OpId
		{
			get { return _opId; } 
		}
		 
		public string Id
		{
			get { return _id; } 
		}

		public object Obj
		{
			get { return _obj; }
		}
        /// <summary>
        /// A handler's value is kept in _charset and stays null until something assigns it.
        /// </summary>
        public string Charset
        {
            get { return _charset; }
            set { _charset = value; }
        }
        internal string _charset = null;
        internal string _id = null;
        internal object _obj = null;

		public AsicverifierSupercoreInterceptEventArgs()
		{
		}
	}

	//Used in Asicverifier.ChainElementDownload
	public class AsicverifierChainElementDownloadEventArgs : EventArgs
	{   
		public int Kind 
		{
			get { return _Kind; }
		}

		public string CertRDN 
		{
			get { return _CertRDN; }
		}

		public string CACertRDN 
		{
			get { return _CACertRDN; }
		}

		public string Location 
		{
			get { return _Location; }
		}

		/// <summary>
		/// Action is the only writable member of this class; it stays 0 unless a handler assigns a
		/// value.
		/// </summary>
		public int Action 
		{
			get { return _Action; }
			set { _Action = value; }
		}
        /// <summary>
        /// Internal, so it is invisible to handlers; the same null-default Charset field recurs in
        /// each class below.
        /// </summary>
        internal string Charset = null;
        internal int _Kind = 0;
        internal string _CertRDN = null;
        internal string _CACertRDN = null;
        internal string _Location = null;
        internal int _Action = 0;

		public AsicverifierChainElementDownloadEventArgs()
		{
		}
	}

	//Used in Asicverifier.ChainElementNeeded
	public class AsicverifierChainElementNeededEventArgs : EventArgs
	{   
		/// <summary>
		/// Every member of this class is get-only, so a handler can read the request but has no
		/// field through which to answer it.
		/// </summary>
		public int Kind 
		{
			get { return _Kind; }
		}

		public string CertRDN 
		{
			get { return _CertRDN; }
		}

		public string CACertRDN 
		{
			get { return _CACertRDN; }
		}

        internal string Charset = null;
        internal int _Kind = 0;
        internal string _CertRDN = null;
        internal string _CACertRDN = null;

		public AsicverifierChainElementNeededEventArgs()
		{
		}
	}

	//Used in Asicverifier.ChainElementStore
	public class AsicverifierChainElementStoreEventArgs : EventArgs
	{   
		public int Kind 
		{
			get { return _Kind; }
		}

		/// <summary>
		/// The getter returns the stored array reference rather than a copy, so changing its
		/// elements changes _Body itself.
		/// </summary>
		public byte[] Body 
		{
			get { return _Body; }
		}

		/// <summary>
		/// The only settable member of this class; it reads null until a handler stores a value.
		/// </summary>
		public string URI 
		{
			get { return _URI; }
			set { _URI = value; }
		}
        internal string Charset = null;
        internal int _Kind = 0;
        internal byte[] _Body = null;
        internal string _URI = null;

		public AsicverifierChainElementStoreEventArgs()
		{
		}
	}

	//Used in Asicverifier.ChainValidated
	public class AsicverifierChainValidatedEventArgs : EventArgs
	{   
		/// <summary>
		/// All four values are read-only ints or strings; ValidationResult and ValidationDetails
		/// read 0 if never set.
		/// </summary>
		public int Index 
		{
			get { return _Index; }
		}

		public string SubjectRDN 
		{
			get { return _SubjectRDN; }
		}

		public int ValidationResult 
		{
			get { return _ValidationResult; }
		}

		public int ValidationDetails 
		{
			get { return _ValidationDetails; }
		}
        internal string Charset = null;
        internal int _Index = 0;
        internal string _SubjectRDN = null;
        internal int _ValidationResult = 0;
        internal int _ValidationDetails = 0;

		public AsicverifierChainValidatedEventArgs()
		{
		}
	}

	//Used in Asicverifier.ChainValidationProgress
	public class AsicverifierChainValidationProgressEventArgs : EventArgs
	{   
		/// <summary>
		/// EventKind is a string here, whereas the other chain events expose Kind as an int.
		/// </summary>
		public string EventKind 
		{
			get { return _EventKind; }
		}

		public string CertRDN 
		{
			get { return _CertRDN; }
		}

		public string CACertRDN 
		{
			get { return _CACertRDN; }
		}

		/// <summary>
		/// A handler may overwrite this value; if it leaves it alone, the value set before the
		/// call, or 0, remains.
		/// </summary>
		public int Action 
		{
			get { return _Action; }
			set { _Action = value; }
		}
        internal string Charset = null;
        internal string _EventKind = null;
        internal string _CertRDN = null;
        internal string _CACertRDN = null;
        internal int _Action = 0;

		public AsicverifierChainValidationProgressEventArgs()
		{
		}
	}

	//Used in Asicverifier.ContainerLoaded
	public class AsicverifierContainerLoadedEventArgs : EventArgs
	{   
		/// <summary>
		/// The only member of this class; it reads false unless a handler sets it to true.
		/// </summary>
		public bool Cancel 
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}
        internal string Charset = null;
        internal bool _Cancel = false;

		public AsicverifierContainerLoadedEventArgs()
		{
		}
	}

	//Used in Asicverifier.Error
	public class AsicverifierErrorEventArgs : EventArgs
	{   
		/// <summary>
		/// Both values are read-only; Description is null if no text was supplied.
		/// </summary>
		public int ErrorCode 
		{
			get { return _ErrorCode; }
		}

		public string Description 
		{
			get { return _Description; }
		}
        internal string Charset = null;
        internal int _ErrorCode = 0;
        internal string _Description = null;

		public AsicverifierErrorEventArgs()
		{
		}
	}

	//Used in Asicverifier.Notification
	public class AsicverifierNotificationEventArgs : EventArgs
	{   
		/// <summary>
		/// EventID and EventParam are plain strings with no parsing here; both are null when unset.
		/// </summary>
		public string EventID 
		{
			get { return _EventID; }
		}

		public string EventParam 
		{
			get { return _EventParam; }
		}
        internal string Charset = null;
        internal string _EventID = null;
        internal string _EventParam = null;

		public AsicverifierNotificationEventArgs()
		{
		}
	}

	//Used in Asicverifier.SignatureFound
	public class AsicverifierSignatureFoundEventArgs : EventArgs
	{   
		public int Index 
		{
			get { return _Index; }
		}

		public string IssuerRDN 
		{
			get { return _IssuerRDN; }
		}

		/// <summary>
		/// Like SubjectKeyID, this returns the array reference, so callers share it with the field.
		/// </summary>
		public byte[] SerialNumber 
		{
			get { return _SerialNumber; }
		}

		public byte[] SubjectKeyID 
		{
			get { return _SubjectKeyID; }
		}

		/// <summary>
		/// Read-only, unlike the two Validate flags below, which a handler can change.
		/// </summary>
		public bool CertFound 
		{
			get { return _CertFound; }
		}

		/// <summary>
		/// Defaults to false, so a handler that does not assign this or ValidateChain leaves both
		/// false.
		/// </summary>
		public bool ValidateSignature 
		{
			get { return _ValidateSignature; }
			set { _ValidateSignature = value; }
		}

		public bool ValidateChain 
		{
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}
        internal string Charset = null;
        internal int _Index = 0;
        internal string _IssuerRDN = null;
        internal byte[] _SerialNumber = null;
        internal byte[] _SubjectKeyID = null;
        internal bool _CertFound = false;
        internal bool _ValidateSignature = false;
        internal bool _ValidateChain = false;

		public AsicverifierSignatureFoundEventArgs()
		{
		}
	}

	//Used in Asicverifier.SignatureValidated
	public class AsicverifierSignatureValidatedEventArgs : EventArgs
	{   
		/// <summary>
		/// Has the same identifying fields as the SignatureFound arguments, but nothing here is
		/// settable.
		/// </summary>
		public int Index 
		{
			get { return _Index; }
		}

		public string IssuerRDN 
		{
			get { return _IssuerRDN; }
		}

		public byte[] SerialNumber 
		{
			get { return _SerialNumber; }
		}

		public byte[] SubjectKeyID 
		{
			get { return _SubjectKeyID; }
		}

		public int ValidationResult 
		{
			get { return _ValidationResult; }
		}
        internal string Charset = null;
        internal int _Index = 0;
        internal string _IssuerRDN = null;
        internal byte[] _SerialNumber = null;
        internal byte[] _SubjectKeyID = null;
        internal int _ValidationResult = 0;

		public AsicverifierSignatureValidatedEventArgs()
		{
		}
	}

	//Used in Asicverifier.TimestampFound
	public class AsicverifierTimestampFoundEventArgs : EventArgs
	{   
		public int Index 
		{
			get { return _Index; }
		}

		public string IssuerRDN 
		{
			get { return _IssuerRDN; }
		}

		public byte[] SerialNumber 
		{
			get { return _SerialNumber; }
		}

		public byte[] SubjectKeyID 
		{
			get { return _SubjectKeyID; }
		}

		public bool CertFound 
		{
			get { return _CertFound; }
		}

		/// <summary>
		/// Both this and ValidateChain start false, and a handler's assignment is kept in the
		/// backing field.
		/// </summary>
		public bool ValidateTimestamp 
		{
			get { return _ValidateTimestamp; }
			set { _ValidateTimestamp = value; }
		}

		public bool ValidateChain 
		{
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}
        internal string Charset = null;
        internal int _Index = 0;
        internal string _IssuerRDN = null;
        internal byte[] _SerialNumber = null;
        internal byte[] _SubjectKeyID = null;
        internal bool _CertFound = false;
        internal bool _ValidateTimestamp = false;
        internal bool _ValidateChain = false;

		public AsicverifierTimestampFoundEventArgs()
		{
		}
	}

	//Used in Asicverifier.TimestampValidated
	public class AsicverifierTimestampValidatedEventArgs : EventArgs
	{   
		public int Index 
		{
			get { return _Index; }
		}

		public string IssuerRDN 
		{
			get { return _IssuerRDN; }
		}

		public byte[] SerialNumber 
		{
			get { return _SerialNumber; }
		}

		public byte[] SubjectKeyID 
		{
			get { return _SubjectKeyID; }
		}

		/// <summary>
		/// Kept as a string; this class performs no date parsing or conversion.
		/// </summary>
		public string Time 
		{
			get { return _Time; }
		}

		public int ValidationResult 
		{
			get { return _ValidationResult; }
		}

		/// <summary>
		/// The chain result and details are separate ints from ValidationResult, and each defaults
		/// to 0.
		/// </summary>
		public int ChainValidationResult 
		{
			get { return _ChainValidationResult; }
		}

		public int ChainValidationDetails 
		{
			get { return _ChainValidationDetails; }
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

		public AsicverifierTimestampValidatedEventArgs()
		{
		}
	}

	//Used in Asicverifier.TLSCertNeeded
	public class AsicverifierTLSCertNeededEventArgs : EventArgs
	{   
		/// <summary>
		/// Host and CANames are read-only strings, and there is no settable member in this class.
		/// </summary>
		public string Host 
		{
			get { return _Host; }
		}

		public string CANames 
		{
			get { return _CANames; }
		}
        internal string Charset = null;
        internal string _Host = null;
        internal string _CANames = null;

		public AsicverifierTLSCertNeededEventArgs()
		{
		}
	}

	//Used in Asicverifier.TLSCertValidate
	public class AsicverifierTLSCertValidateEventArgs : EventArgs
	{   
		public string ServerHost 
		{
			get { return _ServerHost; }
		}

		public string ServerIP 
		{
			get { return _ServerIP; }
		}

		/// <summary>
		/// Starts false, so the value stays false unless a handler sets Accept to true.
		/// </summary>
		public bool Accept 
		{
			get { return _Accept; }
			set { _Accept = value; }
		}
        internal string Charset = null;
        internal string _ServerHost = null;
        internal string _ServerIP = null;
        internal bool _Accept = false;

		public AsicverifierTLSCertValidateEventArgs()
		{
		}
	}

	//Used in Asicverifier.TLSEstablished
	public class AsicverifierTLSEstablishedEventArgs : EventArgs
	{   
		public string Host 
		{
			get { return _Host; }
		}

		public string Version 
		{
			get { return _Version; }
		}

		public string Ciphersuite 
		{
			get { return _Ciphersuite; }
		}

		/// <summary>
		/// Returns the stored array reference, not a copy.
		/// </summary>
		public byte[] ConnectionId 
		{
			get { return _ConnectionId; }
		}

		/// <summary>
		/// Starts false; setting it true is stored in _Abort for assembly code to read.
		/// </summary>
		public bool Abort 
		{
			get { return _Abort; }
			set { _Abort = value; }
		}
        internal string Charset = null;
        internal string _Host = null;
        internal string _Version = null;
        internal string _Ciphersuite = null;
        internal byte[] _ConnectionId = null;
        internal bool _Abort = false;

		public AsicverifierTLSEstablishedEventArgs()
		{
		}
	}

	//Used in Asicverifier.TLSHandshake
	public class AsicverifierTLSHandshakeEventArgs : EventArgs
	{   
		public string Host 
		{
			get { return _Host; }
		}

		/// <summary>
		/// Like the TLSEstablished arguments, Abort starts false and is the only writable member.
		/// </summary>
		public bool Abort 
		{
			get { return _Abort; }
			set { _Abort = value; }
		}
        internal string Charset = null;
        internal string _Host = null;
        internal bool _Abort = false;

		public AsicverifierTLSHandshakeEventArgs()
		{
		}
	}

	//Used in Asicverifier.TLSShutdown
	public class AsicverifierTLSShutdownEventArgs : EventArgs
	{   
		/// <summary>
		/// Carries only the host name, read-only and null when unset.
		/// </summary>
		public string Host 
		{
			get { return _Host; }
		}
        internal string Charset = null;
        internal string _Host = null;

		public AsicverifierTLSShutdownEventArgs()
		{
		}
	}
}
