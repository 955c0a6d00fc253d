/*
 * Event-argument types, each a plain EventArgs subclass that stores one event's values in internal
 * fields and exposes them through public properties that only read or write a field. Get-only
 * properties pass data to a handler. Properties with setters let a handler leave results on the
 * same instance for any code still holding it, such as an Action code, an OperationStatus, new
 * identifiers, or an Accept or Reject flag. No class declares a constructor, so a fresh instance
 * holds null, zero and false until fields are assigned. All but the notification arguments carry a
 * long connection identifier.
 */
namespace nsoftware.SecureBlackbox {
	using System;

	#region KMIPServerBeforeHashEventArgs

	/// <summary>
	/// The connection, object and hash-algorithm values are get-only, while CorrelationValue and
	/// Action have setters, so a handler can replace those two and the change stays on this
	/// instance. Neither setter checks its input: Action stores any int, and CorrelationValue
	/// accepts null.
	/// </summary>
	public class KMIPServerBeforeHashEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal string _HashAlgorithm;
		
		internal string _CorrelationValue;
		
		internal int _Action;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public string HashAlgorithm {
			get { return _HashAlgorithm; }
      	}

		public string CorrelationValue {
			get { return _CorrelationValue; }
			set { _CorrelationValue = value; }
      	}

		public int Action {
			get { return _Action; }
			set { _Action = value; }
      	}

	}
	#endregion
	
	#region KMIPServerBeforeListEventArgs

	/// <summary>
	/// Holds the same filters as the list arguments further down but no paging or results.
	/// ObjectType, ObjectStatus and OnlyFreshObjects are get-only, and Action is the only value a
	/// handler can change here.
	/// </summary>
	public class KMIPServerBeforeListEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal int _ObjectType;
		
		internal int _ObjectStatus;
		
		internal bool _OnlyFreshObjects;
		
		internal int _Action;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public int ObjectType {
			get { return _ObjectType; }
      	}

		public int ObjectStatus {
			get { return _ObjectStatus; }
      	}

		public bool OnlyFreshObjects {
			get { return _OnlyFreshObjects; }
      	}

		public int Action {
			get { return _Action; }
			set { _Action = value; }
      	}

	}
	#endregion
	
	#region KMIPServerBeforeObtainLeaseEventArgs

	/// <summary>
	/// Only Action is writable. ConnectionId and ObjectId read the internal fields directly, so
	/// they return whatever was assigned before the instance reached the handler.
	/// </summary>
	public class KMIPServerBeforeObtainLeaseEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal int _Action;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public int Action {
			get { return _Action; }
			set { _Action = value; }
      	}

	}
	#endregion
	
	#region KMIPServerBeforeReadObjectEventArgs

	/// <summary>
	/// Has the same members as the obtain-lease precheck above: one writable Action and two
	/// get-only identifiers. The two types are not related by inheritance, so one cannot be passed
	/// where the other is expected.
	/// </summary>
	public class KMIPServerBeforeReadObjectEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal int _Action;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public int Action {
			get { return _Action; }
			set { _Action = value; }
      	}

	}
	#endregion
	
	#region KMIPServerBeforeReCertifyEventArgs

	/// <summary>
	/// The old certificate identifier is get-only, and a handler answers only through Action. Its
	/// setter stores any int without a range check; for example, assigning -1 and then reading
	/// Action returns -1.
	/// </summary>
	public class KMIPServerBeforeReCertifyEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _OldCertId;
		
		internal int _Action;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string OldCertId {
			get { return _OldCertId; }
      	}

		public int Action {
			get { return _Action; }
			set { _Action = value; }
      	}

	}
	#endregion
	
	#region KMIPServerBeforeReKeyEventArgs

	/// <summary>
	/// Mirrors the re-certify precheck, with OldKeyId in place of OldCertId. The matching rekey
	/// arguments later in this file add Offset, Group and a writable NewKeyId.
	/// </summary>
	public class KMIPServerBeforeReKeyEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _OldKeyId;
		
		internal int _Action;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string OldKeyId {
			get { return _OldKeyId; }
      	}

		public int Action {
			get { return _Action; }
			set { _Action = value; }
      	}

	}
	#endregion
	
	#region KMIPServerBeforeRekeyKeyPairEventArgs

	/// <summary>
	/// Carries only the old private-key identifier and no public-key identifier. This differs from
	/// the rekey-key-pair arguments below, which expose both a new private and a new public
	/// identifier for the handler to set.
	/// </summary>
	public class KMIPServerBeforeRekeyKeyPairEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _OldPrivateKeyId;
		
		internal int _Action;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string OldPrivateKeyId {
			get { return _OldPrivateKeyId; }
      	}

		public int Action {
			get { return _Action; }
			set { _Action = value; }
      	}

	}
	#endregion
	
	#region KMIPServerBeforeRemoveObjectEventArgs

	/// <summary>
	/// Two get-only identifiers and a writable Action, the same layout as the read-object and
	/// obtain-lease prechecks.
	/// </summary>
	public class KMIPServerBeforeRemoveObjectEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal int _Action;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public int Action {
			get { return _Action; }
			set { _Action = value; }
      	}

	}
	#endregion
	
	#region KMIPServerBeforeSignEventArgs

	/// <summary>
	/// Has the widest get-only set among the prechecks: Algorithm, HashAlgorithm and the
	/// InputIsHash flag sit beside the two identifiers. InputIsHash is false on a fresh instance
	/// and stays false unless its internal field is assigned. Only CorrelationValue and Action are
	/// writable.
	/// </summary>
	public class KMIPServerBeforeSignEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal string _Algorithm;
		
		internal string _HashAlgorithm;
		
		internal bool _InputIsHash;
		
		internal string _CorrelationValue;
		
		internal int _Action;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public string Algorithm {
			get { return _Algorithm; }
      	}

		public string HashAlgorithm {
			get { return _HashAlgorithm; }
      	}

		public bool InputIsHash {
			get { return _InputIsHash; }
      	}

		public string CorrelationValue {
			get { return _CorrelationValue; }
			set { _CorrelationValue = value; }
      	}

		public int Action {
			get { return _Action; }
			set { _Action = value; }
      	}

	}
	#endregion
	
	#region KMIPServerBeforeVerifyEventArgs

	/// <summary>
	/// The signing precheck without Algorithm: HashAlgorithm and InputIsHash are read-only, and
	/// CorrelationValue and Action are writable.
	/// </summary>
	public class KMIPServerBeforeVerifyEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal string _HashAlgorithm;
		
		internal bool _InputIsHash;
		
		internal string _CorrelationValue;
		
		internal int _Action;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public string HashAlgorithm {
			get { return _HashAlgorithm; }
      	}

		public bool InputIsHash {
			get { return _InputIsHash; }
      	}

		public string CorrelationValue {
			get { return _CorrelationValue; }
			set { _CorrelationValue = value; }
      	}

		public int Action {
			get { return _Action; }
			set { _Action = value; }
      	}

	}
	#endregion
	
	#region KMIPServerBeforeVerifyHashEventArgs

	/// <summary>
	/// Differs from the verify precheck only by lacking InputIsHash. It has exactly the member set
	/// of the hash precheck at the top of this file.
	/// </summary>
	public class KMIPServerBeforeVerifyHashEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal string _HashAlgorithm;
		
		internal string _CorrelationValue;
		
		internal int _Action;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public string HashAlgorithm {
			get { return _HashAlgorithm; }
      	}

		public string CorrelationValue {
			get { return _CorrelationValue; }
			set { _CorrelationValue = value; }
      	}

		public int Action {
			get { return _Action; }
			set { _Action = value; }
      	}

	}
	#endregion
	
	#region KMIPServerCancelEventArgs

	/// <summary>
	/// CancellationResult and OperationStatus are two writable ints that are set independently, and
	/// neither setter touches the other. A handler that assigns only OperationStatus leaves
	/// CancellationResult at its prior value, which is zero on a fresh instance.
	/// AsyncCorrelationValue is get-only.
	/// </summary>
	public class KMIPServerCancelEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _AsyncCorrelationValue;
		
		internal int _CancellationResult;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string AsyncCorrelationValue {
			get { return _AsyncCorrelationValue; }
      	}

		public int CancellationResult {
			get { return _CancellationResult; }
			set { _CancellationResult = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerCheckEventArgs

	/// <summary>
	/// Has four writable values. UsageLimitsCount is a long here, but the usage-allocation
	/// arguments expose a get-only int with the same name, so moving a value between them needs an
	/// explicit narrowing cast. For example, a count of 3,000,000,000 fits this property but
	/// exceeds int.MaxValue (2,147,483,647). CryptographicUsageMask and LeaseTime are plain ints
	/// with no range checks.
	/// </summary>
	public class KMIPServerCheckEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal long _UsageLimitsCount;
		
		internal int _CryptographicUsageMask;
		
		internal int _LeaseTime;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public long UsageLimitsCount {
			get { return _UsageLimitsCount; }
			set { _UsageLimitsCount = value; }
      	}

		public int CryptographicUsageMask {
			get { return _CryptographicUsageMask; }
			set { _CryptographicUsageMask = value; }
      	}

		public int LeaseTime {
			get { return _LeaseTime; }
			set { _LeaseTime = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerConnectEventArgs

	/// <summary>
	/// All three properties are get-only. The identifier is spelled ConnectionID here, as in the
	/// disconnect, error, external-sign and headers-prepared arguments, while most other classes
	/// spell it ConnectionId. Handler code must use the exact casing of each class.
	/// </summary>
	public class KMIPServerConnectEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionID;
		 
		internal string _RemoteAddress;  

		internal int _RemotePort;
		
		public long ConnectionID {
			get { return _ConnectionID; }
      	}
		 
		public string RemoteAddress {
			get { return _RemoteAddress; }
      	}

		public int RemotePort {
			get { return _RemotePort; }
      	}

	}
	#endregion
	
	#region KMIPServerDecryptEventArgs

	/// <summary>
	/// Data is a byte[] whose getter returns the stored array itself, not a copy, so writing into
	/// its elements changes what this instance holds. IV is a string here, not bytes. InitIndicator
	/// and FinalIndicator are separate get-only flags. Only CorrelationValue and OperationStatus
	/// have setters.
	/// </summary>
	public class KMIPServerDecryptEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal byte[] _Data;
		
		internal string _IV;
		
		internal bool _InitIndicator;
		
		internal bool _FinalIndicator;
		
		internal string _BlockCipherMode;
		
		internal int _TagLength;
		
		internal string _PaddingMethod;
		
		internal string _CorrelationValue;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		/// <summary>
		/// On a fresh instance the field is null, so this getter returns null and reading
		/// Data.Length would throw NullReferenceException.
		/// </summary>
		public byte[] Data {
			get { return _Data; }
      	}

		public string IV {
			get { return _IV; }
      	}

		public bool InitIndicator {
			get { return _InitIndicator; }
      	}

		public bool FinalIndicator {
			get { return _FinalIndicator; }
      	}

		public string BlockCipherMode {
			get { return _BlockCipherMode; }
      	}

		public int TagLength {
			get { return _TagLength; }
      	}

		public string PaddingMethod {
			get { return _PaddingMethod; }
      	}

		public string CorrelationValue {
			get { return _CorrelationValue; }
			set { _CorrelationValue = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerDeleteAttributeEventArgs

	/// <summary>
	/// AttributeName is get-only but AttributeValue is writable, so a handler can replace the value
	/// carried for the named attribute. An assigned null is stored without complaint.
	/// </summary>
	public class KMIPServerDeleteAttributeEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal string _AttributeName;
		
		internal string _AttributeValue;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public string AttributeName {
			get { return _AttributeName; }
      	}

		public string AttributeValue {
			get { return _AttributeValue; }
			set { _AttributeValue = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerDeriveKeyEventArgs

	/// <summary>
	/// ObjectIds is a single string that this class never splits, so any list format is left to the
	/// code that reads it. InitializationVector and DerivationData are byte[] values returned by
	/// reference, and either is null on a fresh instance. NewKeyId and OperationStatus are the only
	/// setters.
	/// </summary>
	public class KMIPServerDeriveKeyEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal int _ObjectType;
		
		internal string _ObjectIds;
		
		internal string _DerivationMethod;
		
		internal byte[] _InitializationVector;
		
		internal byte[] _DerivationData;
		
		internal string _NewKeyId;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public int ObjectType {
			get { return _ObjectType; }
      	}

		public string ObjectIds {
			get { return _ObjectIds; }
      	}

		public string DerivationMethod {
			get { return _DerivationMethod; }
      	}

		public byte[] InitializationVector {
			get { return _InitializationVector; }
      	}

		public byte[] DerivationData {
			get { return _DerivationData; }
      	}

		public string NewKeyId {
			get { return _NewKeyId; }
			set { _NewKeyId = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerDisconnectEventArgs

	/// <summary>
	/// Holds only the connection identifier, get-only and spelled ConnectionID.
	/// </summary>
	public class KMIPServerDisconnectEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionID;
		 
		public long ConnectionID {
			get { return _ConnectionID; }
      	}

	}
	#endregion
	
	#region KMIPServerEncryptEventArgs

	/// <summary>
	/// Differs from the decryption arguments in two ways: it adds a get-only RandomIV flag, and IV
	/// gains a setter so a handler can supply the IV string on this instance. RandomIV and IV are
	/// stored separately and nothing here ties them together; for example, RandomIV can read true
	/// while IV still holds null.
	/// </summary>
	public class KMIPServerEncryptEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal byte[] _Data;
		
		internal bool _InitIndicator;
		
		internal bool _FinalIndicator;
		
		internal string _BlockCipherMode;
		
		internal int _TagLength;
		
		internal string _PaddingMethod;
		
		internal bool _RandomIV;
		
		internal string _IV;
		
		internal string _CorrelationValue;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public byte[] Data {
			get { return _Data; }
      	}

		public bool InitIndicator {
			get { return _InitIndicator; }
      	}

		public bool FinalIndicator {
			get { return _FinalIndicator; }
      	}

		public string BlockCipherMode {
			get { return _BlockCipherMode; }
      	}

		public int TagLength {
			get { return _TagLength; }
      	}

		public string PaddingMethod {
			get { return _PaddingMethod; }
      	}

		public bool RandomIV {
			get { return _RandomIV; }
      	}

		public string IV {
			get { return _IV; }
			// Any string, including null, is stored as given, and no length check relates it to
			// BlockCipherMode.
			set { _IV = value; }
      	}

		public string CorrelationValue {
			get { return _CorrelationValue; }
			set { _CorrelationValue = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerErrorEventArgs

	/// <summary>
	/// Every property is get-only, so handlers can inspect ErrorCode, Fatal, Remote and Description
	/// but cannot alter them. On a fresh instance ErrorCode is 0 and both flags are false.
	/// </summary>
	public class KMIPServerErrorEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionID;
		 
		internal int _ErrorCode;
		
		internal bool _Fatal;
		
		internal bool _Remote;
		
		internal string _Description;  

		public long ConnectionID {
			get { return _ConnectionID; }
      	}
		 
		public int ErrorCode {
			get { return _ErrorCode; }
      	}
		 
		public bool Fatal {
			get { return _Fatal; }
      	}
		 
		public bool Remote {
			get { return _Remote; }
      	}
		 
		public string Description {
			get { return _Description; }
      	}

	}
	#endregion
	
	#region KMIPServerExternalSignEventArgs

	/// <summary>
	/// Unlike the encrypt, decrypt and hash arguments, Data here is a string rather than a byte[],
	/// and SignedData is also a string. SignedData is the only setter, and Pars and OperationId are
	/// get-only strings.
	/// </summary>
	public class KMIPServerExternalSignEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionID;
		
		internal string _OperationId;
		
		internal string _HashAlgorithm;
		
		internal string _Pars;
		
		internal string _Data;
		
		internal string _SignedData;  

		public long ConnectionID {
			get { return _ConnectionID; }
      	}

		public string OperationId {
			get { return _OperationId; }
      	}

		public string HashAlgorithm {
			get { return _HashAlgorithm; }
      	}

		public string Pars {
			get { return _Pars; }
      	}

		public string Data {
			get { return _Data; }
      	}

		public string SignedData {
			get { return _SignedData; }
			set { _SignedData = value; }
      	}

	}
	#endregion
	
	#region KMIPServerGenerateEventArgs

	/// <summary>
	/// PublicKeyId is get-only and CertId is writable, so a handler can attach an identifier to
	/// this instance alongside OperationStatus.
	/// </summary>
	public class KMIPServerGenerateEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _PublicKeyId;
		
		internal string _CertId;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string PublicKeyId {
			get { return _PublicKeyId; }
      	}

		public string CertId {
			get { return _CertId; }
			set { _CertId = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerGenerateKeyEventArgs

	/// <summary>
	/// KeyLength is a get-only int, and this class enforces no relation between it, KeyAlgorithm
	/// and Group; for example, a length of 0 can sit beside a non-null Group. KeyId and
	/// OperationStatus are the writable results.
	/// </summary>
	public class KMIPServerGenerateKeyEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _KeyAlgorithm;
		
		internal int _KeyLength;
		
		internal string _Group;
		
		internal string _KeyId;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string KeyAlgorithm {
			get { return _KeyAlgorithm; }
      	}

		public int KeyLength {
			get { return _KeyLength; }
      	}

		public string Group {
			get { return _Group; }
      	}

		public string KeyId {
			get { return _KeyId; }
			set { _KeyId = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerGenerateKeyPairEventArgs

	/// <summary>
	/// Extends the single-key generation arguments with Scheme and SchemeParams, both get-only
	/// strings, and splits the writable result into PrivateKeyId and PublicKeyId. Each setter is
	/// independent, so setting one leaves the other null on a fresh instance.
	/// </summary>
	public class KMIPServerGenerateKeyPairEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _KeyAlgorithm;
		
		internal int _KeyLength;
		
		internal string _Scheme;
		
		internal string _SchemeParams;
		
		internal string _Group;
		
		internal string _PrivateKeyId;
		
		internal string _PublicKeyId;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string KeyAlgorithm {
			get { return _KeyAlgorithm; }
      	}

		public int KeyLength {
			get { return _KeyLength; }
      	}

		public string Scheme {
			get { return _Scheme; }
      	}

		public string SchemeParams {
			get { return _SchemeParams; }
      	}

		public string Group {
			get { return _Group; }
      	}

		public string PrivateKeyId {
			get { return _PrivateKeyId; }
			set { _PrivateKeyId = value; }
      	}

		public string PublicKeyId {
			get { return _PublicKeyId; }
			set { _PublicKeyId = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerGetUsageAllocationEventArgs

	/// <summary>
	/// UsageLimitsCount is a get-only int here, and only OperationStatus can be set.
	/// </summary>
	public class KMIPServerGetUsageAllocationEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal int _UsageLimitsCount;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public int UsageLimitsCount {
			get { return _UsageLimitsCount; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerHashEventArgs

	/// <summary>
	/// Data is a byte[] returned by reference, next to get-only InitIndicator and FinalIndicator
	/// flags. CorrelationValue and OperationStatus are the only writable members, and no byte[]
	/// property has a setter.
	/// </summary>
	public class KMIPServerHashEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal string _HashAlgorithm;
		
		internal byte[] _Data;
		
		internal bool _InitIndicator;
		
		internal bool _FinalIndicator;
		
		internal string _CorrelationValue;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public string HashAlgorithm {
			get { return _HashAlgorithm; }
      	}

		public byte[] Data {
			get { return _Data; }
      	}

		public bool InitIndicator {
			get { return _InitIndicator; }
      	}

		public bool FinalIndicator {
			get { return _FinalIndicator; }
      	}

		public string CorrelationValue {
			get { return _CorrelationValue; }
			set { _CorrelationValue = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerHeadersPreparedEventArgs

	/// <summary>
	/// Holds only the connection identifier, get-only and spelled ConnectionID, the same single
	/// member as the disconnect arguments.
	/// </summary>
	public class KMIPServerHeadersPreparedEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionID;
		 
		public long ConnectionID {
			get { return _ConnectionID; }
      	}

	}
	#endregion
	
	#region KMIPServerKMIPAuthAttemptEventArgs

	/// <summary>
	/// Username and Password are get-only strings. Accept is the one writable value and is false on
	/// a fresh instance, so it reads false unless its field or setter is assigned.
	/// </summary>
	public class KMIPServerKMIPAuthAttemptEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _Username;
		
		/// <summary>
		/// The password is held as a plain string on this instance for as long as the instance is
		/// reachable.
		/// </summary>
		internal string _Password;
		
		internal bool _Accept;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string Username {
			get { return _Username; }
      	}

		public string Password {
			get { return _Password; }
      	}

		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
      	}

	}
	#endregion
	
	#region KMIPServerListEventArgs

	/// <summary>
	/// OffsetItems and MaximumItems are get-only ints, while ObjectIds and LocatedItems have
	/// setters. The two results are independent fields, so setting ObjectIds does not update
	/// LocatedItems, which stays 0 on a fresh instance until assigned. Nothing caps LocatedItems by
	/// MaximumItems; for example, a MaximumItems of 10 with LocatedItems set to 25 is stored as
	/// given.
	/// </summary>
	public class KMIPServerListEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal int _ObjectType;
		
		internal int _ObjectStatus;
		
		internal bool _OnlyFreshObjects;
		
		internal int _OffsetItems;
		
		internal int _MaximumItems;
		
		internal string _ObjectIds;
		
		internal int _LocatedItems;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public int ObjectType {
			get { return _ObjectType; }
      	}

		public int ObjectStatus {
			get { return _ObjectStatus; }
      	}

		public bool OnlyFreshObjects {
			get { return _OnlyFreshObjects; }
      	}

		public int OffsetItems {
			get { return _OffsetItems; }
      	}

		public int MaximumItems {
			get { return _MaximumItems; }
      	}

		public string ObjectIds {
			get { return _ObjectIds; }
			set { _ObjectIds = value; }
      	}

		public int LocatedItems {
			get { return _LocatedItems; }
			set { _LocatedItems = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerListAttributesEventArgs

	/// <summary>
	/// AttributeNames is one writable string, and this class does no splitting or joining, so the
	/// format of several names is left to code outside it.
	/// </summary>
	public class KMIPServerListAttributesEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal string _AttributeNames;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public string AttributeNames {
			get { return _AttributeNames; }
			set { _AttributeNames = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerNotificationEventArgs

	/// <summary>
	/// The only class here with no connection identifier. It carries two get-only strings, EventID
	/// and EventParam, and nothing writable.
	/// </summary>
	public class KMIPServerNotificationEventArgs : EventArgs {
		
		internal string Charset;

		internal string _EventID;
		
		internal string _EventParam;
		
		public string EventID {
			get { return _EventID; }
      	}

		public string EventParam {
			get { return _EventParam; }
      	}

	}
	#endregion
	
	#region KMIPServerObtainLeaseEventArgs

	/// <summary>
	/// LeaseTime is a writable int, and LastChangeDate is a writable string rather than a DateTime,
	/// so setting it involves no date parsing or validation.
	/// </summary>
	public class KMIPServerObtainLeaseEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal int _LeaseTime;
		
		internal string _LastChangeDate;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public int LeaseTime {
			get { return _LeaseTime; }
			set { _LeaseTime = value; }
      	}

		public string LastChangeDate {
			get { return _LastChangeDate; }
			set { _LastChangeDate = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerOperationAttemptEventArgs

	/// <summary>
	/// Reject is false on a fresh instance and stays false unless a handler or internal code sets
	/// it. Operation and Username are get-only strings.
	/// </summary>
	public class KMIPServerOperationAttemptEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _Operation;
		
		internal string _Username;
		
		internal bool _Reject;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string Operation {
			get { return _Operation; }
      	}

		public string Username {
			get { return _Username; }
      	}

		public bool Reject {
			get { return _Reject; }
			set { _Reject = value; }
      	}

	}
	#endregion
	
	#region KMIPServerPollEventArgs

	/// <summary>
	/// The AsyncCorrelationValue is get-only, and OperationStatus is the single writable int.
	/// </summary>
	public class KMIPServerPollEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _AsyncCorrelationValue;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string AsyncCorrelationValue {
			get { return _AsyncCorrelationValue; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerReadAttributeEventArgs

	/// <summary>
	/// Same layout as the delete-attribute arguments: a writable AttributeValue beside a get-only
	/// AttributeName, plus OperationStatus.
	/// </summary>
	public class KMIPServerReadAttributeEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal string _AttributeName;
		
		internal string _AttributeValue;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public string AttributeName {
			get { return _AttributeName; }
      	}

		public string AttributeValue {
			get { return _AttributeValue; }
			set { _AttributeValue = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerReadObjectEventArgs

	/// <summary>
	/// ObjectType is writable here, unlike in the list and derive-key arguments where it is
	/// get-only, so a handler can set it together with OperationStatus.
	/// </summary>
	public class KMIPServerReadObjectEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal int _ObjectType;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public int ObjectType {
			get { return _ObjectType; }
			set { _ObjectType = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerReCertifyEventArgs

	/// <summary>
	/// OldCertId, Offset and Group are get-only, and NewCertId and OperationStatus are the writable
	/// results. Offset is a plain int with no range check.
	/// </summary>
	public class KMIPServerReCertifyEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _OldCertId;
		
		internal int _Offset;
		
		internal string _Group;
		
		internal string _NewCertId;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string OldCertId {
			get { return _OldCertId; }
      	}

		public int Offset {
			get { return _Offset; }
      	}

		public string Group {
			get { return _Group; }
      	}

		public string NewCertId {
			get { return _NewCertId; }
			set { _NewCertId = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerRecoverObjectEventArgs

	/// <summary>
	/// Holds an identifier pair and a writable OperationStatus, matching the remove-object
	/// arguments below member for member.
	/// </summary>
	public class KMIPServerRecoverObjectEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerReKeyEventArgs

	/// <summary>
	/// Shares the re-certify layout, with key identifiers in place of certificate ones. OldKeyId,
	/// Offset and Group are get-only, while NewKeyId and OperationStatus are writable.
	/// </summary>
	public class KMIPServerReKeyEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _OldKeyId;
		
		internal int _Offset;
		
		internal string _Group;
		
		internal string _NewKeyId;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string OldKeyId {
			get { return _OldKeyId; }
      	}

		public int Offset {
			get { return _Offset; }
      	}

		public string Group {
			get { return _Group; }
      	}

		public string NewKeyId {
			get { return _NewKeyId; }
			set { _NewKeyId = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerRekeyKeyPairEventArgs

	/// <summary>
	/// The only rekey variant with two result identifiers. NewPrivateKeyId and NewPublicKeyId have
	/// independent setters, so setting one leaves the other at its prior value, which is null on a
	/// fresh instance.
	/// </summary>
	public class KMIPServerRekeyKeyPairEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _OldPrivateKeyId;
		
		internal int _Offset;
		
		internal string _Group;
		
		internal string _NewPrivateKeyId;
		
		internal string _NewPublicKeyId;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string OldPrivateKeyId {
			get { return _OldPrivateKeyId; }
      	}

		public int Offset {
			get { return _Offset; }
      	}

		public string Group {
			get { return _Group; }
      	}

		public string NewPrivateKeyId {
			get { return _NewPrivateKeyId; }
			set { _NewPrivateKeyId = value; }
      	}

		public string NewPublicKeyId {
			get { return _NewPublicKeyId; }
			set { _NewPublicKeyId = value; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerRemoveObjectEventArgs

	/// <summary>
	/// ObjectId is get-only and OperationStatus is writable. There is no Action member, unlike in
	/// the remove-object precheck earlier.
	/// </summary>
	public class KMIPServerRemoveObjectEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal string _ObjectId;
		
		internal int _OperationStatus;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public string ObjectId {
			get { return _ObjectId; }
      	}

		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
      	}

	}
	#endregion
	
	#region KMIPServerRequestEventArgs

	/// <summary>
	/// RequestData is a byte[] whose getter returns the stored array itself, so a handler that
	/// changes its elements changes the bytes this instance holds. There is no setter to replace
	/// the array.
	/// </summary>
	public class KMIPServerRequestEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal byte[] _RequestData;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public byte[] RequestData {
			get { return _RequestData; }
      	}

	}
	#endregion
	
	#region KMIPServerResponseEventArgs

	/// <summary>
	/// Mirrors the request arguments: ResponseData is returned by reference and has no setter, so
	/// outside the assembly only in-place element changes are possible. On a fresh instance it
	/// returns null.
	/// </summary>
	public class KMIPServerResponseEventArgs : EventArgs {
		
		internal string Charset;

		internal long _ConnectionId;
		
		internal byte[] _ResponseData;
		
		public long ConnectionId {
			get { return _ConnectionId; }
      	}

		public byte[] ResponseData {
			get { return _ResponseData; }
      	}

	}
	#endregion
}
