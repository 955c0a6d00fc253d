/*
 * Holds the argument objects for the SOAP signer's events, one EventArgs subclass per event. Each
 * public property reads an internal field, so only code inside this assembly can fill the values
 * in before an event is raised. The properties with public setters are the only values a handler
 * can write. No class has a constructor or initializer logic, so a field that is never assigned
 * reads as its declared default of null, 0 or false.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  using sbx220w;

	// event parameters

public class SoapsignerSupercoreInterceptEventArgs : System.EventArgs{
	/// <summary>
	/// Unlike the other argument classes, this one names its fields in camel case and makes Charset
	/// a public property with a setter.
	/// </summary>
	public int OpId {
		get {
			return _opId;
		}
	}
	internal int _opId;
	public string Id {
		get {
			return _id;
		}
	}
	internal String _id = null;
	public object Obj {
		get {
			return _obj;
		}
	}
	internal object _obj = null;
	/// <summary>
	/// This is the only public Charset in the file, and a handler may replace it; the null default
	/// stays if no handler does.
	/// </summary>
	public string Charset {
		get {
			return _charset;
		}
		set {
			_charset = value;
		}
	}
	internal String _charset = null;
}
/// <summary>
/// Action is the one settable value here; it starts at 0 and stays 0 if a handler leaves it alone.
/// </summary>
public class SoapsignerChainElementDownloadEventArgs : System.EventArgs{
	public int Kind {
		get {
			return _Kind;
		}
	}
	internal int _Kind = 0;
	public string CertRDN {
		get {
			return _CertRDN;
		}
	}
	internal String _CertRDN = null;
	public string CACertRDN {
		get {
			return _CACertRDN;
		}
	}
	internal String _CACertRDN = null;
	public string Location {
		get {
			return _Location;
		}
	}
	internal String _Location = null;
	public int Action {
		get {
			return _Action;
		}
		set {
			_Action = value;
		}
	}
	internal int _Action = 0;
	/// <summary>
	/// Internal only, so handlers cannot see it; like every such Charset field below, it stays null
	/// unless assembly code assigns it.
	/// </summary>
	internal string Charset = null;
}
/// <summary>
/// Carries only read-only data: the kind and the two RDN strings, with no setter a handler could
/// answer through.
/// </summary>
public class SoapsignerChainElementNeededEventArgs : System.EventArgs{
	public int Kind {
		get {
			return _Kind;
		}
	}
	internal int _Kind = 0;
	public string CertRDN {
		get {
			return _CertRDN;
		}
	}
	internal String _CertRDN = null;
	public string CACertRDN {
		get {
			return _CACertRDN;
		}
	}
	internal String _CACertRDN = null;
	internal string Charset = null;
}
/// <summary>
/// Body returns the same array reference the field holds, so a handler that edits its bytes edits
/// that array; URI is the writable value.
/// </summary>
public class SoapsignerChainElementStoreEventArgs : System.EventArgs{
	public int Kind {
		get {
			return _Kind;
		}
	}
	internal int _Kind = 0;
	public Byte[] Body {
		get {
			return _Body;
		}
	}
	internal Byte[] _Body = null;
	public string URI {
		get {
			return _URI;
		}
		set {
			_URI = value;
		}
	}
	internal String _URI = null;
	internal string Charset = null;
}
/// <summary>
/// ValidationResult and ValidationDetails are raw ints with no range checks here, and all four
/// values are read-only.
/// </summary>
public class SoapsignerChainValidatedEventArgs : System.EventArgs{
	public int Index {
		get {
			return _Index;
		}
	}
	internal int _Index = 0;
	public string SubjectRDN {
		get {
			return _SubjectRDN;
		}
	}
	internal String _SubjectRDN = null;
	public int ValidationResult {
		get {
			return _ValidationResult;
		}
	}
	internal int _ValidationResult = 0;
	public int ValidationDetails {
		get {
			return _ValidationDetails;
		}
	}
	internal int _ValidationDetails = 0;
	internal string Charset = null;
}
/// <summary>
/// EventKind is a string, unlike the int Kind of the chain element events; Action is writable and
/// starts at 0.
/// </summary>
public class SoapsignerChainValidationProgressEventArgs : System.EventArgs{
	public string EventKind {
		get {
			return _EventKind;
		}
	}
	internal String _EventKind = null;
	public string CertRDN {
		get {
			return _CertRDN;
		}
	}
	internal String _CertRDN = null;
	public string CACertRDN {
		get {
			return _CACertRDN;
		}
	}
	internal String _CACertRDN = null;
	public int Action {
		get {
			return _Action;
		}
		set {
			_Action = value;
		}
	}
	internal int _Action = 0;
	internal string Charset = null;
}
public class SoapsignerErrorEventArgs : System.EventArgs{
	public int ErrorCode {
		get {
			return _ErrorCode;
		}
	}
	internal int _ErrorCode = 0;
	public string Description {
		get {
			return _Description;
		}
	}
	internal String _Description = null;
	internal string Charset = null;
}
/// <summary>
/// HashAlgorithm, Pars and Data are all plain strings, and SignedData is the single settable field,
/// left null until a handler assigns it.
/// </summary>
public class SoapsignerExternalSignEventArgs : System.EventArgs{
	public string OperationId {
		get {
			return _OperationId;
		}
	}
	internal String _OperationId = null;
	public string HashAlgorithm {
		get {
			return _HashAlgorithm;
		}
	}
	internal String _HashAlgorithm = null;
	public string Pars {
		get {
			return _Pars;
		}
	}
	internal String _Pars = null;
	public string Data {
		get {
			return _Data;
		}
	}
	internal String _Data = null;
	public string SignedData {
		get {
			return _SignedData;
		}
		set {
			_SignedData = value;
		}
	}
	internal String _SignedData = null;
	internal string Charset = null;
}
/// <summary>
/// Both whitespace strings are writable and start null, while Level, Path and HasChildElements
/// cannot be changed by a handler.
/// </summary>
public class SoapsignerFormatElementEventArgs : System.EventArgs{
	public string StartTagWhitespace {
		get {
			return _StartTagWhitespace;
		}
		set {
			_StartTagWhitespace = value;
		}
	}
	internal String _StartTagWhitespace = null;
	public string EndTagWhitespace {
		get {
			return _EndTagWhitespace;
		}
		set {
			_EndTagWhitespace = value;
		}
	}
	internal String _EndTagWhitespace = null;
	public int Level {
		get {
			return _Level;
		}
	}
	internal int _Level = 0;
	public string Path {
		get {
			return _Path;
		}
	}
	internal String _Path = null;
	public bool HasChildElements {
		get {
			return _HasChildElements;
		}
	}
	internal bool _HasChildElements = false;
	internal string Charset = null;
}
/// <summary>
/// Text is writable, while TextType, Level and Path are fixed for the handler.
/// </summary>
public class SoapsignerFormatTextEventArgs : System.EventArgs{
	public string Text {
		get {
			return _Text;
		}
		set {
			_Text = value;
		}
	}
	internal String _Text = null;
	public int TextType {
		get {
			return _TextType;
		}
	}
	internal int _TextType = 0;
	public int Level {
		get {
			return _Level;
		}
	}
	internal int _Level = 0;
	public string Path {
		get {
			return _Path;
		}
	}
	internal String _Path = null;
	internal string Charset = null;
}
/// <summary>
/// Cancel starts false, so it only reads true after a handler sets it.
/// </summary>
public class SoapsignerMessageLoadedEventArgs : System.EventArgs{
	public bool Cancel {
		get {
			return _Cancel;
		}
		set {
			_Cancel = value;
		}
	}
	internal bool _Cancel = false;
	internal string Charset = null;
}
/// <summary>
/// EventID and EventParam are both plain strings, with no parsing or validation here.
/// </summary>
public class SoapsignerNotificationEventArgs : System.EventArgs{
	public string EventID {
		get {
			return _EventID;
		}
	}
	internal String _EventID = null;
	public string EventParam {
		get {
			return _EventParam;
		}
	}
	internal String _EventParam = null;
	internal string Charset = null;
}
/// <summary>
/// DigestValid defaults to false, so an instance whose field is never assigned reads as an invalid
/// digest.
/// </summary>
public class SoapsignerReferenceValidatedEventArgs : System.EventArgs{
	public int ReferenceIndex {
		get {
			return _ReferenceIndex;
		}
	}
	internal int _ReferenceIndex = 0;
	public string ID {
		get {
			return _ID;
		}
	}
	internal String _ID = null;
	public string URI {
		get {
			return _URI;
		}
	}
	internal String _URI = null;
	public string RefType {
		get {
			return _RefType;
		}
	}
	internal String _RefType = null;
	public bool DigestValid {
		get {
			return _DigestValid;
		}
	}
	internal bool _DigestValid = false;
	internal string Charset = null;
}
/// <summary>
/// Both values are read-only, so nothing here carries a handler's answer back.
/// </summary>
public class SoapsignerResolveReferenceEventArgs : System.EventArgs{
	public int ReferenceIndex {
		get {
			return _ReferenceIndex;
		}
	}
	internal int _ReferenceIndex = 0;
	public string URI {
		get {
			return _URI;
		}
	}
	internal String _URI = null;
	internal string Charset = null;
}
/// <summary>
/// ValidateSignature and ValidateChain both start false, so a handler that changes nothing leaves
/// both reading false; CertFound cannot be changed.
/// </summary>
public class SoapsignerSignatureFoundEventArgs : System.EventArgs{
	public int Index {
		get {
			return _Index;
		}
	}
	internal int _Index = 0;
	public string IssuerRDN {
		get {
			return _IssuerRDN;
		}
	}
	internal String _IssuerRDN = null;
	public Byte[] SerialNumber {
		get {
			return _SerialNumber;
		}
	}
	internal Byte[] _SerialNumber = null;
	public Byte[] SubjectKeyID {
		get {
			return _SubjectKeyID;
		}
	}
	internal Byte[] _SubjectKeyID = null;
	public bool CertFound {
		get {
			return _CertFound;
		}
	}
	internal bool _CertFound = false;
	public bool ValidateSignature {
		get {
			return _ValidateSignature;
		}
		set {
			_ValidateSignature = value;
		}
	}
	internal bool _ValidateSignature = false;
	public bool ValidateChain {
		get {
			return _ValidateChain;
		}
		set {
			_ValidateChain = value;
		}
	}
	internal bool _ValidateChain = false;
	internal string Charset = null;
}
/// <summary>
/// Repeats the identifying fields of the signature-found arguments, adds ValidationResult, and has
/// no writable flags.
/// </summary>
public class SoapsignerSignatureValidatedEventArgs : System.EventArgs{
	public int Index {
		get {
			return _Index;
		}
	}
	internal int _Index = 0;
	public string IssuerRDN {
		get {
			return _IssuerRDN;
		}
	}
	internal String _IssuerRDN = null;
	public Byte[] SerialNumber {
		get {
			return _SerialNumber;
		}
	}
	internal Byte[] _SerialNumber = null;
	public Byte[] SubjectKeyID {
		get {
			return _SubjectKeyID;
		}
	}
	internal Byte[] _SubjectKeyID = null;
	public int ValidationResult {
		get {
			return _ValidationResult;
		}
	}
	internal int _ValidationResult = 0;
	internal string Charset = null;
}
/// <summary>
/// Same layout as the signature-found arguments, with ValidateTimestamp in place of
/// ValidateSignature; both flags start false.
/// </summary>
public class SoapsignerTimestampFoundEventArgs : System.EventArgs{
	public int Index {
		get {
			return _Index;
		}
	}
	internal int _Index = 0;
	public string IssuerRDN {
		get {
			return _IssuerRDN;
		}
	}
	internal String _IssuerRDN = null;
	public Byte[] SerialNumber {
		get {
			return _SerialNumber;
		}
	}
	internal Byte[] _SerialNumber = null;
	public Byte[] SubjectKeyID {
		get {
			return _SubjectKeyID;
		}
	}
	internal Byte[] _SubjectKeyID = null;
	public bool CertFound {
		get {
			return _CertFound;
		}
	}
	internal bool _CertFound = false;
	public bool ValidateTimestamp {
		get {
			return _ValidateTimestamp;
		}
		set {
			_ValidateTimestamp = value;
		}
	}
	internal bool _ValidateTimestamp = false;
	public bool ValidateChain {
		get {
			return _ValidateChain;
		}
		set {
			_ValidateChain = value;
		}
	}
	internal bool _ValidateChain = false;
	internal string Charset = null;
}
/// <summary>
/// The request and response are strings rather than byte arrays; TimestampResponse and
/// SuppressDefault are the writable pair, starting at null and false.
/// </summary>
public class SoapsignerTimestampRequestEventArgs : System.EventArgs{
	public string TSA {
		get {
			return _TSA;
		}
	}
	internal String _TSA = null;
	public string TimestampRequest {
		get {
			return _TimestampRequest;
		}
	}
	internal String _TimestampRequest = null;
	public string TimestampResponse {
		get {
			return _TimestampResponse;
		}
		set {
			_TimestampResponse = value;
		}
	}
	internal String _TimestampResponse = null;
	public bool SuppressDefault {
		get {
			return _SuppressDefault;
		}
		set {
			_SuppressDefault = value;
		}
	}
	internal bool _SuppressDefault = false;
	internal string Charset = null;
}
/// <summary>
/// Time is held as a string, not a DateTime, and the chain result and chain details are separate
/// ints from the timestamp's own ValidationResult.
/// </summary>
public class SoapsignerTimestampValidatedEventArgs : System.EventArgs{
	public int Index {
		get {
			return _Index;
		}
	}
	internal int _Index = 0;
	public string IssuerRDN {
		get {
			return _IssuerRDN;
		}
	}
	internal String _IssuerRDN = null;
	public Byte[] SerialNumber {
		get {
			return _SerialNumber;
		}
	}
	internal Byte[] _SerialNumber = null;
	public Byte[] SubjectKeyID {
		get {
			return _SubjectKeyID;
		}
	}
	internal Byte[] _SubjectKeyID = null;
	public string Time {
		get {
			return _Time;
		}
	}
	internal String _Time = null;
	public int ValidationResult {
		get {
			return _ValidationResult;
		}
	}
	internal int _ValidationResult = 0;
	public int ChainValidationResult {
		get {
			return _ChainValidationResult;
		}
	}
	internal int _ChainValidationResult = 0;
	public int ChainValidationDetails {
		get {
			return _ChainValidationDetails;
		}
	}
	internal int _ChainValidationDetails = 0;
	internal string Charset = null;
}
/// <summary>
/// CANames is a single string rather than a list, and nothing here is writable.
/// </summary>
public class SoapsignerTLSCertNeededEventArgs : System.EventArgs{
	public string Host {
		get {
			return _Host;
		}
	}
	internal String _Host = null;
	public string CANames {
		get {
			return _CANames;
		}
	}
	internal String _CANames = null;
	internal string Charset = null;
}
/// <summary>
/// Accept starts false, so these arguments read as not accepted unless a handler sets it to true.
/// </summary>
public class SoapsignerTLSCertValidateEventArgs : System.EventArgs{
	public string ServerHost {
		get {
			return _ServerHost;
		}
	}
	internal String _ServerHost = null;
	public string ServerIP {
		get {
			return _ServerIP;
		}
	}
	internal String _ServerIP = null;
	public bool Accept {
		get {
			return _Accept;
		}
		set {
			_Accept = value;
		}
	}
	internal bool _Accept = false;
	internal string Charset = null;
}
/// <summary>
/// Abort is the only writable member and starts false; ConnectionId returns the stored array
/// reference itself.
/// </summary>
public class SoapsignerTLSEstablishedEventArgs : System.EventArgs{
	public string Host {
		get {
			return _Host;
		}
	}
	internal String _Host = null;
	public string Version {
		get {
			return _Version;
		}
	}
	internal String _Version = null;
	public string Ciphersuite {
		get {
			return _Ciphersuite;
		}
	}
	internal String _Ciphersuite = null;
	public Byte[] ConnectionId {
		get {
			return _ConnectionId;
		}
	}
	internal Byte[] _ConnectionId = null;
	public bool Abort {
		get {
			return _Abort;
		}
		set {
			_Abort = value;
		}
	}
	internal bool _Abort = false;
	internal string Charset = null;
}
/// <summary>
/// Offers the same Abort flag as the established-connection arguments, also defaulting to false.
/// </summary>
public class SoapsignerTLSHandshakeEventArgs : System.EventArgs{
	public string Host {
		get {
			return _Host;
		}
	}
	internal String _Host = null;
	public bool Abort {
		get {
			return _Abort;
		}
		set {
			_Abort = value;
		}
	}
	internal bool _Abort = false;
	internal string Charset = null;
}
/// <summary>
/// Carries only the host name and offers nothing for a handler to set.
/// </summary>
public class SoapsignerTLSShutdownEventArgs : System.EventArgs{
	public string Host {
		get {
			return _Host;
		}
	}
	internal String _Host = null;
	internal string Charset = null;
}
}
