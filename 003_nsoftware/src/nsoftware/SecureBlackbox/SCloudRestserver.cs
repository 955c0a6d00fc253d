using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Timers;
using System.Runtime.Serialization;
using System.Text;
using sbx220w;
namespace nsoftware.SecureBlackbox {
/// <summary>
/// License provider for the Restclient component. It prefers a key saved in the license context at
/// runtime, and otherwise reads one and saves it.
/// </summary>
internal sealed class RestclientExtraValues : LicenseProvider {
	public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
		int serr = 0;
		LicenseCheck2b l = null;
		// With no context there is nothing to read or save, so no license is returned.
		if (null == context) {
			return null;
		}
		// Saved keys are only consulted in runtime mode; in design-time mode the key is read and
		// saved instead.
		if (context.UsageMode == LicenseUsageMode.Runtime) {
			String ret0 = null;
			try {
					// A SecurityException from reading saved keys is swallowed, so a restricted
					// environment falls through to reading the license directly instead of failing
					// the lookup.
					ret0 = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {
				}
			if (null != ret0) {
				// The key is passed as bytes in the system default code page with a trailing NUL,
				// so the check receives a null-terminated buffer rather than a length-prefixed
				// string.
				l = new LicenseCheck2b(Encoding.Default.GetBytes(ret0 + '\0'));
				// The instance must be a Restclient. Any other type makes this cast throw, so this
				// provider only fits components of that type.
				Restclient p = (Restclient)instance;
				// The key found at runtime is copied onto the component so the component holds the
				// same license text the check was built from.
				p.RuntimeLicense = ret0;
			}
			if (null != l) {
				return l;
			}
		}
		// This is reached only when a runtime saved key was not found, or outside runtime mode,
		// because a found key has already been returned above.
		if (null == l) {
			String ret0 = null;
			try {
					// Any exception from reading is swallowed and ret0 stays null. The error code
					// written to serr is not inspected here.
					ret0 = LicenseUtil.ReadLicense(677, type, ref serr);
				} catch (Exception) {
				}
			if (null != ret0) {
				// Saving the key stores it in the license context so it can be found later through
				// GetSavedLicenseKey in runtime mode.
				context.SetSavedLicenseKey(type, ret0);
			}
		}
		// A check built from null is returned whether or not a key was read and saved, so callers
		// always get a non-null License when the context is non-null.
		return new LicenseCheck2b(null);
	}

}
/// <summary>
/// This exception is thrown when the component encounters an error. This exception derives from SecureBlackboxException.
/// </summary>
[Serializable()]
public class SecureBlackboxRestserverException : SecureBlackboxException {
	public SecureBlackboxRestserverException() { }
	public SecureBlackboxRestserverException(String msg) : base(msg) { }
	public SecureBlackboxRestserverException(String msg, Exception e) : base(msg,e) { }
#pragma warning disable 1591
	/// <summary>
	/// This constructor lets the exception be rebuilt from serialized data, as the Serializable
	/// attribute requires; removing it breaks deserialization.
	/// </summary>
	protected SecureBlackboxRestserverException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	
	/// <summary>
	/// The override only defers to the base class, so all serialized state belongs to
	/// SecureBlackboxException.
	/// </summary>
	[System.Security.SecurityCritical]
	public override void GetObjectData(SerializationInfo info, StreamingContext context) {
		base.GetObjectData(info, context);
	}
#pragma warning restore 1591
	/// <summary>
	/// Builds the exception from an internal error record, keeping the library's own error details.
	/// </summary>
	internal SecureBlackboxRestserverException(ErrorInfo ie): base(ie) { }
}
/// <summary>
/// Data for an internal intercept call. Only Charset can be changed by the handler; OpId, Id and
/// Obj are set before raising and are read-only outside the library.
/// </summary>
public class RestserverSupercoreInterceptEventArgs : EventArgs {
	internal int _opId;
	public int OpId { get { return _opId;}}
	internal String _charset = null;
	public String Charset { get { return _charset;} set { _charset = value;}}
	internal String _id = null;
	public String Id { get { return _id;}}
	internal Object _obj = null;
	public Object Obj { get { return _obj;}}
}
/// <summary>
/// Parameters received by the Accept event.
/// </summary>
public class RestserverAcceptEventArgs : EventArgs {
	/// <summary>
	/// The charset is kept internal and is not exposed to handlers. Every event argument class
	/// below carries the same field.
	/// </summary>
	internal String Charset = null;
	internal String _RemoteAddress = null;
	/// <summary>
	/// The IP address of the client.
	/// </summary>
	public String RemoteAddress { get { return _RemoteAddress;}}
	internal int _RemotePort = 0;
	/// <summary>
	/// The TCP port of the client.
	/// </summary>
	public int RemotePort { get { return _RemotePort;}}
	/// <summary>
	/// The handler sees whatever value was assigned before the event was raised. The field
	/// initializer only applies if nothing was assigned.
	/// </summary>
	internal bool _Accept = false;
	/// <summary>
	/// Set this to false to prevent the connection.
	/// </summary>
	public bool Accept { get { return _Accept;} set { _Accept = value;}}
}
/// <summary>
/// Parameters received by the AuthAttempt event.
/// </summary>
public class RestserverAuthAttemptEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	internal String _HTTPMethod = null;
	/// <summary>
	/// The HTTP method used to invoke the resource.
	/// </summary>
	public String HTTPMethod { get { return _HTTPMethod;}}
	internal String _URI = null;
	/// <summary>
	/// The URI of the resource to invoke.
	/// </summary>
	public String URI { get { return _URI;}}
	internal String _AuthMethod = null;
	/// <summary>
	/// The authentication method attempted by the user.
	/// </summary>
	public String AuthMethod { get { return _AuthMethod;}}
	internal String _Username = null;
	/// <summary>
	/// The username suggested by the user.
	/// </summary>
	public String Username { get { return _Username;}}
	/// <summary>
	/// The password arrives as plain text in the event data, so handlers see it exactly as the
	/// client supplied it.
	/// </summary>
	internal String _Password = null;
	/// <summary>
	/// The password suggested by the user.
	/// </summary>
	public String Password { get { return _Password;}}
	/// <summary>
	/// Allow starts as false unless set before raising, so a handler that leaves it alone does not
	/// grant access by this field's initial value.
	/// </summary>
	internal bool _Allow = false;
	/// <summary>
	/// Specifies whether the request is authorized.
	/// </summary>
	public bool Allow { get { return _Allow;} set { _Allow = value;}}
}
/// <summary>
/// Parameters received by the Connect event.
/// </summary>
public class RestserverConnectEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	internal String _RemoteAddress = null;
	/// <summary>
	/// The IP address of the client.
	/// </summary>
	public String RemoteAddress { get { return _RemoteAddress;}}
	internal int _RemotePort = 0;
	/// <summary>
	/// The TCP port of the client.
	/// </summary>
	public int RemotePort { get { return _RemotePort;}}
}
/// <summary>
/// Parameters received by the Data event.
/// </summary>
public class RestserverDataEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	/// <summary>
	/// The buffer is exposed as the same array reference held by the event data; no copy is made
	/// here.
	/// </summary>
	internal byte[] _Buffer = null;
	/// <summary>
	/// Data.
	/// </summary>
	public byte[] Buffer { get { return _Buffer;}}
}
/// <summary>
/// Parameters received by the DeleteRequest event.
/// </summary>
public class RestserverDeleteRequestEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	internal String _URI = null;
	/// <summary>
	/// The request URI.
	/// </summary>
	public String URI { get { return _URI;}}
	/// <summary>
	/// Handled starts as false. A handler that responds to the request itself sets it to true.
	/// </summary>
	internal bool _Handled = false;
	/// <summary>
	/// Specifies whether the request has been handled by the application through the DeleteResource method.
	/// </summary>
	public bool Handled { get { return _Handled;} set { _Handled = value;}}
}
/// <summary>
/// Parameters received by the Disconnect event.
/// </summary>
public class RestserverDisconnectEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
}
/// <summary>
/// Parameters received by the Error event.
/// </summary>
public class RestserverErrorEventArgs : EventArgs {
	internal String Charset = null;
	/// <summary>
	/// This class names the field ConnectionId, unlike the ConnectionID used by the other event
	/// argument classes.
	/// </summary>
	internal long _ConnectionId = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionId { get { return _ConnectionId;}}
	internal int _ErrorCode = 0;
	/// <summary>
	/// Error code.
	/// </summary>
	public int ErrorCode { get { return _ErrorCode;}}
	internal String _Description = null;
	/// <summary>
	/// Error description.
	/// </summary>
	public String Description { get { return _Description;}}
}
/// <summary>
/// Parameters received by the ExternalSign event.
/// </summary>
public class RestserverExternalSignEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	internal String _OperationId = null;
	/// <summary>
	/// Specifies the operation that needs to be performed.
	/// </summary>
	public String OperationId { get { return _OperationId;}}
	internal String _HashAlgorithm = null;
	/// <summary>
	/// Specifies hash algorithm that needs to be used.
	/// </summary>
	public String HashAlgorithm { get { return _HashAlgorithm;}}
	internal String _Pars = null;
	/// <summary>
	/// Associated JSON data.
	/// </summary>
	public String Pars { get { return _Pars;}}
	internal String _Data = null;
	/// <summary>
	/// Raw data to sign.
	/// </summary>
	public String Data { get { return _Data;}}
	/// <summary>
	/// This is the only writable output of the signing event. The handler places the signature
	/// here, or leaves an empty string as the summary describes.
	/// </summary>
	internal String _SignedData = null;
	/// <summary>
	/// Signed data or empty string.
	/// </summary>
	public String SignedData { get { return _SignedData;} set { _SignedData = value;}}
}
/// <summary>
/// Parameters received by the FileError event.
/// </summary>
public class RestserverFileErrorEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	internal String _FileName = null;
	/// <summary>
	/// The file related to the event.
	/// </summary>
	public String FileName { get { return _FileName;}}
	internal int _ErrorCode = 0;
	/// <summary>
	/// Error code.
	/// </summary>
	public int ErrorCode { get { return _ErrorCode;}}
}
/// <summary>
/// Parameters received by the GetRequest event.
/// </summary>
public class RestserverGetRequestEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	internal String _URI = null;
	/// <summary>
	/// The request URI.
	/// </summary>
	public String URI { get { return _URI;}}
	/// <summary>
	/// Handled starts as false. A handler that serves the resource through SendResource sets it to
	/// true.
	/// </summary>
	internal bool _Handled = false;
	/// <summary>
	/// Specifies whether the request has been handled by the application through the SendResource method.
	/// </summary>
	public bool Handled { get { return _Handled;} set { _Handled = value;}}
}
/// <summary>
/// Parameters received by the HeadersPrepared event.
/// </summary>
public class RestserverHeadersPreparedEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
}
/// <summary>
/// Parameters received by the HeadRequest event.
/// </summary>
public class RestserverHeadRequestEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	internal String _URI = null;
	/// <summary>
	/// The request URI.
	/// </summary>
	public String URI { get { return _URI;}}
	/// <summary>
	/// The summary ties handling to SendNotFoundStatus, not SendResource as for GET.
	/// </summary>
	internal bool _Handled = false;
	/// <summary>
	/// Specifies whether the request has been handled by the application through the SendNotFoundStatus method.
	/// </summary>
	public bool Handled { get { return _Handled;} set { _Handled = value;}}
}
/// <summary>
/// Parameters received by the Notification event.
/// </summary>
public class RestserverNotificationEventArgs : EventArgs {
	internal String Charset = null;
	internal String _EventID = null;
	/// <summary>
	/// Type of the event.
	/// </summary>
	public String EventID { get { return _EventID;}}
	internal String _EventParam = null;
	/// <summary>
	/// Event parameter
	/// </summary>
	public String EventParam { get { return _EventParam;}}
}
/// <summary>
/// Parameters received by the OptionsRequest event.
/// </summary>
public class RestserverOptionsRequestEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	internal String _URI = null;
	/// <summary>
	/// The request URI.
	/// </summary>
	public String URI { get { return _URI;}}
	internal bool _Handled = false;
	/// <summary>
	/// Specifies whether the request has been handled by the application through the SendOptions method.
	/// </summary>
	public bool Handled { get { return _Handled;} set { _Handled = value;}}
}
/// <summary>
/// Parameters received by the PatchRequest event.
/// </summary>
public class RestserverPatchRequestEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	internal String _URI = null;
	/// <summary>
	/// The request URI.
	/// </summary>
	public String URI { get { return _URI;}}
	internal bool _Handled = false;
	/// <summary>
	/// Specifies whether the request has been handled by the application by retrieving the patch document and performing any necessary actions.
	/// </summary>
	public bool Handled { get { return _Handled;} set { _Handled = value;}}
}
/// <summary>
/// Parameters received by the PostRequest event.
/// </summary>
public class RestserverPostRequestEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	internal String _URI = null;
	/// <summary>
	/// The request URI.
	/// </summary>
	public String URI { get { return _URI;}}
	internal bool _Handled = false;
	/// <summary>
	/// Specifies whether the request has been handled by the application by retrieving the posted document and performing any necessary actions.
	/// </summary>
	public bool Handled { get { return _Handled;} set { _Handled = value;}}
}
/// <summary>
/// Parameters received by the PutRequest event.
/// </summary>
public class RestserverPutRequestEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	internal String _URI = null;
	/// <summary>
	/// The request URI.
	/// </summary>
	public String URI { get { return _URI;}}
	internal bool _Handled = false;
	/// <summary>
	/// Specifies whether the request has been handled by the application by retrieving the provided document and creating or updating the resource.
	/// </summary>
	public bool Handled { get { return _Handled;} set { _Handled = value;}}
}
/// <summary>
/// Parameters received by the ResourceAccess event.
/// </summary>
public class RestserverResourceAccessEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	internal String _HTTPMethod = null;
	/// <summary>
	/// The HTTP method used to access the resource.
	/// </summary>
	public String HTTPMethod { get { return _HTTPMethod;}}
	internal String _URI = null;
	/// <summary>
	/// The requested resource.
	/// </summary>
	public String URI { get { return _URI;}}
	internal bool _Allow = false;
	/// <summary>
	/// Specifies whether the user is allowed to access the resource.
	/// </summary>
	public bool Allow { get { return _Allow;} set { _Allow = value;}}
	/// <summary>
	/// This is writable together with Allow, so a handler can suggest another URI when it refuses
	/// access.
	/// </summary>
	internal String _RedirectURI = null;
	/// <summary>
	/// The alternative URI the client is advised to retry.
	/// </summary>
	public String RedirectURI { get { return _RedirectURI;} set { _RedirectURI = value;}}
}
/// <summary>
/// Parameters received by the TLSCertValidate event.
/// </summary>
public class RestserverTLSCertValidateEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	/// <summary>
	/// Accept starts as false unless set before raising. The handler's value decides whether the
	/// client certificate is taken.
	/// </summary>
	internal bool _Accept = false;
	/// <summary>
	/// Accept or decline the certificate.
	/// </summary>
	public bool Accept { get { return _Accept;} set { _Accept = value;}}
}
/// <summary>
/// Parameters received by the TLSEstablished event.
/// </summary>
public class RestserverTLSEstablishedEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
}
/// <summary>
/// Parameters received by the TLSHandshake event.
/// </summary>
public class RestserverTLSHandshakeEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	internal String _ServerName = null;
	/// <summary>
	/// Name of the requested virtual host.
	/// </summary>
	public String ServerName { get { return _ServerName;}}
	/// <summary>
	/// Abort starts as false. Setting it to true asks for the handshake to be stopped.
	/// </summary>
	internal bool _Abort = false;
	/// <summary>
	/// Aborts the handshake.
	/// </summary>
	public bool Abort { get { return _Abort;} set { _Abort = value;}}
}
/// <summary>
/// Parameters received by the TLSPSK event.
/// </summary>
public class RestserverTLSPSKEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	internal String _Identity = null;
	/// <summary>
	/// PSK identity received from the client.
	/// </summary>
	public String Identity { get { return _Identity;}}
	/// <summary>
	/// PSK and Ciphersuite are outputs: the handler supplies the key matching Identity and may
	/// choose the ciphersuite.
	/// </summary>
	internal String _PSK = null;
	/// <summary>
	/// Provided PSK value.
	/// </summary>
	public String PSK { get { return _PSK;} set { _PSK = value;}}
	internal String _Ciphersuite = null;
	/// <summary>
	/// Specifies the ciphersuite to be used for the connection.
	/// </summary>
	public String Ciphersuite { get { return _Ciphersuite;} set { _Ciphersuite = value;}}
}
/// <summary>
/// Parameters received by the TLSShutdown event.
/// </summary>
public class RestserverTLSShutdownEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
}
/// <summary>
/// Parameters received by the TraceRequest event.
/// </summary>
public class RestserverTraceRequestEventArgs : EventArgs {
	internal String Charset = null;
	internal long _ConnectionID = 0;
	/// <summary>
	/// Identifies the connection.
	/// </summary>
	public long ConnectionID { get { return _ConnectionID;}}
	internal String _URI = null;
	/// <summary>
	/// The request URI.
	/// </summary>
	public String URI { get { return _URI;}}
	internal bool _Handled = false;
	/// <summary>
	/// Specifies whether the request has been handled by the application through SendResource.
	/// </summary>
	public bool Handled { get { return _Handled;} set { _Handled = value;}}
}
}
