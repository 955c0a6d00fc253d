/*
 * Supplies a license provider, the component's exception type, and the event-argument classes that
 * carry data between the verifying component and its event handlers. At runtime GetLicense first
 * asks the license context for a saved key. If one exists, it builds a K from the key's bytes,
 * copies the key onto the instance's RuntimeLicense and returns that K. Otherwise it reads license
 * text through f.S and, when that yields text, stores it in the context as the type's saved key.
 * Each event-args class keeps internal fields that the assembly fills in and exposes them through
 * properties; a few properties also have setters so handlers can change them.
 */
using System;
using System.ComponentModel;
using sbx220w;

namespace nsoftware.SecureBlackbox
{
	// The following class serves to integrate design-time licenses, if any.
	internal sealed class AuthenticodesignerExtraValues : LicenseProvider 
	{       
        /// <summary>
        /// Returns null only when context is null. Every other path returns a K, either one built
        /// from a saved runtime key or a new K(null).
        /// </summary>
        public override System.ComponentModel.License GetLicense(
            LicenseContext context, Type type, object instance, bool allowExceptions)
		{
            // Passed by reference into f.S in the design-time step.
            int retCode = 0;
            K lic = null;
            if (null == context)
                return null;

			// Runtime license checks.
			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
			    // Check if the instance already has a license.
			    string savedLicense = null;
			    // A SecurityException from reading the saved key is swallowed. savedLicense then
			    // stays null, and execution moves on to the design-time step instead of failing.
			    try
				{
					savedLicense = context.GetSavedLicenseKey(type, null);
				}
				catch (System.Security.SecurityException) {}
				if (null != savedLicense)
				{
					// A NUL character is appended before encoding with Encoding.Default, so the
					// bytes end in a zero. For example, a three-character key becomes four bytes
					// under a single-byte encoding.
					lic = new K(System.Text.Encoding.Default.GetBytes(savedLicense+'\0'));
					((nsoftware.SecureBlackbox.Authenticodesigner)instance).RuntimeLicense = savedLicense;
				}
			    // Returning here skips the design-time step, so a runtime key already in the
			    // context is never overwritten.
			    if (null != lic)
				    return lic;
			}
			
			// Design time license checks.
			if (null == lic)
			{
			    string licFileContent = null;
			    // Any exception from f.S is swallowed, leaving licFileContent null so that nothing
			    // is saved into the context.
			    try { licFileContent = f.S(0x000000DA, type, ref retCode); } catch (Exception) { }
			    if (null != licFileContent)
				    context.SetSavedLicenseKey(type, licFileContent);
			}

			// Returned whether or not license text was found and saved.
			return new K(null);
        }
    }
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Carries no state beyond the base class. The serialization constructor and the GetObjectData
	/// override only forward to SecureBlackboxException, so serialized instances round-trip exactly
	/// what the base class stores.
	/// </summary>
	[Serializable]
	public class SecureBlackboxAuthenticodeverifierException : SecureBlackboxException
	{
		public SecureBlackboxAuthenticodeverifierException() : base() { }
		public SecureBlackboxAuthenticodeverifierException(string msg): base(msg) { }
		public SecureBlackboxAuthenticodeverifierException(string msg, Exception e): base(msg, e) {}
		protected SecureBlackboxAuthenticodeverifierException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
		[System.Security.SecurityCritical]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { base.GetObjectData(info, context); }
		/// <summary>
		/// Lets code inside the assembly wrap a zi value directly; outside callers see only the
		/// string and inner-exception constructors.
		/// </summary>
		internal SecureBlackboxAuthenticodeverifierException(zi e) : base(e) {}
	}
	
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// OpId, Id and Obj can only be read from outside the assembly. Here Charset is a public read-write
/// property, whereas in the other event-args classes it is an internal field.
/// </summary>
public class AuthenticodeverifierSupercoreInterceptEventArgs : System.EventArgs 
{
	internal int _opId;
	public int OpId { get { return _opId; } }
	
	internal string _charset = null;
	public string Charset { get { return _charset; } set { _charset = value; } }
	
	internal string _id = null;
	public string Id { get { return _id; } }
	
	internal object _obj = null;
	public object Obj { get { return _obj; } }
	
	public  AuthenticodeverifierSupercoreInterceptEventArgs() {}
}  
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// Kind, CertRDN, CACertRDN and Location can only be read from outside. Action is the one writable
/// value and starts at 0 unless the assembly sets _Action before raising the event.
/// </summary>
public class AuthenticodeverifierChainElementDownloadEventArgs : System.EventArgs 
{
	internal string Charset = null;
	internal int _Kind = 0;
public int Kind { get { return _Kind; } }
	internal string _CertRDN = null;
public string CertRDN { get { return _CertRDN; } }
	internal string _CACertRDN = null;
public string CACertRDN { get { return _CACertRDN; } }
	internal string _Location = null;
public string Location { get { return _Location; } }
	internal int _Action = 0;
public int Action { get { return _Action; } set { _Action = value; } }
public  AuthenticodeverifierChainElementDownloadEventArgs() {}
}  
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// Has the same read-only Kind and RDN values as the download arguments but no Location or Action,
/// so handlers have nothing to write back.
/// </summary>
public class AuthenticodeverifierChainElementNeededEventArgs : System.EventArgs 
{
	internal string Charset = null;
	internal int _Kind = 0;
public int Kind { get { return _Kind; } }
	internal string _CertRDN = null;
public string CertRDN { get { return _CertRDN; } }
	internal string _CACertRDN = null;
public string CACertRDN { get { return _CACertRDN; } }
public  AuthenticodeverifierChainElementNeededEventArgs() {}
}  
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// ValidationResult and ValidationDetails are plain integers that default to 0 until the assembly
/// fills them in.
/// </summary>
public class AuthenticodeverifierChainValidatedEventArgs : System.EventArgs 
{
	internal string Charset = null;
	internal string _SubjectRDN = null;
public string SubjectRDN { get { return _SubjectRDN; } }
	internal int _ValidationResult = 0;
public int ValidationResult { get { return _ValidationResult; } }
	internal int _ValidationDetails = 0;
public int ValidationDetails { get { return _ValidationDetails; } }
public  AuthenticodeverifierChainValidatedEventArgs() {}
}  
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// EventKind is a string rather than an int. Action is the only member a handler can set.
/// </summary>
public class AuthenticodeverifierChainValidationProgressEventArgs : System.EventArgs 
{
	internal string Charset = null;
	internal string _EventKind = null;
public string EventKind { get { return _EventKind; } }
	internal string _CertRDN = null;
public string CertRDN { get { return _CertRDN; } }
	internal string _CACertRDN = null;
public string CACertRDN { get { return _CACertRDN; } }
	internal int _Action = 0;
public int Action { get { return _Action; } set { _Action = value; } }
public  AuthenticodeverifierChainValidationProgressEventArgs() {}
}  
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// ErrorCode and Description can only be read; both are filled in by the assembly before the event
/// is raised.
/// </summary>
public class AuthenticodeverifierErrorEventArgs : System.EventArgs 
{
	internal string Charset = null;
	internal int _ErrorCode = 0;
public int ErrorCode { get { return _ErrorCode; } }
	internal string _Description = null;
public string Description { get { return _Description; } }
public  AuthenticodeverifierErrorEventArgs() {}
}  
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// EventID and EventParam are both strings and can only be read from outside.
/// </summary>
public class AuthenticodeverifierNotificationEventArgs : System.EventArgs 
{
	internal string Charset = null;
	internal string _EventID = null;
public string EventID { get { return _EventID; } }
	internal string _EventParam = null;
public string EventParam { get { return _EventParam; } }
public  AuthenticodeverifierNotificationEventArgs() {}
}  
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// CertFound can only be read. ValidateSignature and ValidateChain start as false and are the two
/// values a handler can set.
/// </summary>
public class AuthenticodeverifierSignatureFoundEventArgs : System.EventArgs 
{
	internal string Charset = null;
	internal string _IssuerRDN = null;
public string IssuerRDN { get { return _IssuerRDN; } }
	internal byte[] _SerialNumber = null;
public byte[] SerialNumber { get { return _SerialNumber; } }
	internal byte[] _SubjectKeyID = null;
public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
	internal bool _CertFound = false;
public bool CertFound { get { return _CertFound; } }
	internal bool _ValidateSignature = false;
public bool ValidateSignature { get { return _ValidateSignature; } set { _ValidateSignature = value; } }
	internal bool _ValidateChain = false;
public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }
public  AuthenticodeverifierSignatureFoundEventArgs() {}
}  
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// Identifies the signer by issuer RDN, serial number and subject key ID, matching the fields of
/// the signature-found arguments.
/// </summary>
public class AuthenticodeverifierSignatureValidatedEventArgs : System.EventArgs 
{
	internal string Charset = null;
	internal string _IssuerRDN = null;
public string IssuerRDN { get { return _IssuerRDN; } }
	internal byte[] _SerialNumber = null;
public byte[] SerialNumber { get { return _SerialNumber; } }
	internal byte[] _SubjectKeyID = null;
public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
	internal int _ValidationResult = 0;
public int ValidationResult { get { return _ValidationResult; } }
public  AuthenticodeverifierSignatureValidatedEventArgs() {}
}  
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// Follows the signature-found pattern for a timestamp. ValidateTimestamp and ValidateChain default
/// to false and can be set by a handler.
/// </summary>
public class AuthenticodeverifierTimestampFoundEventArgs : System.EventArgs 
{
	internal string Charset = null;
	internal string _IssuerRDN = null;
public string IssuerRDN { get { return _IssuerRDN; } }
	internal byte[] _SerialNumber = null;
public byte[] SerialNumber { get { return _SerialNumber; } }
	internal byte[] _SubjectKeyID = null;
public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
	internal bool _CertFound = false;
public bool CertFound { get { return _CertFound; } }
	internal bool _ValidateTimestamp = false;
public bool ValidateTimestamp { get { return _ValidateTimestamp; } set { _ValidateTimestamp = value; } }
	internal bool _ValidateChain = false;
public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }
public  AuthenticodeverifierTimestampFoundEventArgs() {}
}  
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// Time is exposed as a string, not a DateTime. The chain result and details are separate integers
/// from ValidationResult, and all three default to 0.
/// </summary>
public class AuthenticodeverifierTimestampValidatedEventArgs : System.EventArgs 
{
	internal string Charset = null;
	internal string _IssuerRDN = null;
public string IssuerRDN { get { return _IssuerRDN; } }
	internal byte[] _SerialNumber = null;
public byte[] SerialNumber { get { return _SerialNumber; } }
	internal byte[] _SubjectKeyID = null;
public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
	internal string _Time = null;
public string Time { get { return _Time; } }
	internal int _ValidationResult = 0;
public int ValidationResult { get { return _ValidationResult; } }
	internal int _ChainValidationResult = 0;
public int ChainValidationResult { get { return _ChainValidationResult; } }
	internal int _ChainValidationDetails = 0;
public int ChainValidationDetails { get { return _ChainValidationDetails; } }
public  AuthenticodeverifierTimestampValidatedEventArgs() {}
}  
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// Host and CANames are both strings and can only be read; the class has no member for handing back
/// a certificate.
/// </summary>
public class AuthenticodeverifierTLSCertNeededEventArgs : System.EventArgs 
{
	internal string Charset = null;
	internal string _Host = null;
public string Host { get { return _Host; } }
	internal string _CANames = null;
public string CANames { get { return _CANames; } }
public  AuthenticodeverifierTLSCertNeededEventArgs() {}
}  
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// Accept starts as false unless the assembly sets _Accept before raising the event, and it is the
/// only value a handler can change.
/// </summary>
public class AuthenticodeverifierTLSCertValidateEventArgs : System.EventArgs 
{
	internal string Charset = null;
	internal string _ServerHost = null;
public string ServerHost { get { return _ServerHost; } }
	internal string _ServerIP = null;
public string ServerIP { get { return _ServerIP; } }
	internal bool _Accept = false;
public bool Accept { get { return _Accept; } set { _Accept = value; } }
public  AuthenticodeverifierTLSCertValidateEventArgs() {}
}  
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// ConnectionId is a byte array. Abort defaults to false and is the only writable member.
/// </summary>
public class AuthenticodeverifierTLSEstablishedEventArgs : System.EventArgs 
{
	internal string Charset = null;
	internal string _Host = null;
public string Host { get { return _Host; } }
	internal string _Version = null;
public string Version { get { return _Version; } }
	internal string _Ciphersuite = null;
public string Ciphersuite { get { return _Ciphersuite; } }
	internal byte[] _ConnectionId = null;
public byte[] ConnectionId { get { return _ConnectionId; } }
	internal bool _Abort = false;
public bool Abort { get { return _Abort; } set { _Abort = value; } }
public  AuthenticodeverifierTLSEstablishedEventArgs() {}
}  
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// Abort defaults to false and is the only value a handler can change.
/// </summary>
public class AuthenticodeverifierTLSHandshakeEventArgs : System.EventArgs 
{
	internal string Charset = null;
	internal string _Host = null;
public string Host { get { return _Host; } }
	internal bool _Abort = false;
public bool Abort { get { return _Abort; } set { _Abort = value; } }
public  AuthenticodeverifierTLSHandshakeEventArgs() {}
}  
}   

namespace nsoftware.SecureBlackbox  {
/// <summary>
/// Carries only the host name, with nothing for a handler to set.
/// </summary>
public class AuthenticodeverifierTLSShutdownEventArgs : System.EventArgs 
{
	internal string Charset = null;
	internal string _Host = null;
public string Host { get { return _Host; } }
public  AuthenticodeverifierTLSShutdownEventArgs() {}
}  
}   
