using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPExtendedResponse event.</summary>
public class LDAPExtendedResponseEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPExtendedResponseEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// Charset is used only to turn ResponseValueB into text for ResponseValue.
	/// </summary>
	internal string Charset;
	/// <summary>
	/// MessageId links this response to the request that produced it.
	/// </summary>
	internal int _MessageId;
	internal string _DN;
	internal int _ResultCode;
	internal string _ResultDescription;
	internal string _ResponseName;
	/// <summary>
	/// The raw response bytes are the stored form. The string view is derived from them on every
	/// read and never cached.
	/// </summary>
	internal byte[] _ResponseValueB;
	/// <summary>The function to which this is a response.
	///</summary>
	/// <remarks>
	/// This parameter contains a numeric value indicating the specific function to which this a response.
	///</remarks>
	public int MessageId {
		get {
			return _MessageId;
		}
	}
	/// <summary>The distinguished name, if any, being inserted or updated.
	///</summary>
	/// <remarks>
	/// This parameter contains the distinguished name of the LDAP entry, if the result was returned as a result of an insertion, update, or query (using the LDAPClient's <see cref="IPWorks.LDAP.SearchScope" /> property).
	///</remarks>
	public string DN {
		get {
			return _DN;
		}
	}
	/// <summary>The result status code.
	///</summary>
	/// <remarks>
	/// This parameter returns a numeric status code indicating the success or failure of the operation.
	///</remarks>
	public int ResultCode {
		get {
			return _ResultCode;
		}
	}
	/// <summary>The result description.
	///</summary>
	/// <remarks>
	/// This parameter contains a human-readable description of the status code.
	///</remarks>
	public string ResultDescription {
		get {
			return _ResultDescription;
		}
	}
	/// <summary>Name identifying the extended operation.
	///</summary>
	/// <remarks>
	/// This text descriptor identifies the extended response.
	///</remarks>
	public string ResponseName {
		get {
			return _ResponseName;
		}
	}
	/// <summary>The Base64 encoded data returned by the request.
	///</summary>
	/// <remarks>
	/// This parameter contains a Base64 encoded binary string containing the data returned by the LDAP server in response to the extended request. The ResultCode parameter can be checked to determine the status of the request.
	///</remarks>
	public byte[] ResponseValueB {
		// Returns the stored array itself, so a handler that changes its bytes also changes what
		// ResponseValue decodes.
		get {
			return _ResponseValueB;
		}
	}
	/// <summary>The result of the operation, as reported by the server.
	///</summary>
	/// <remarks>
	/// This parameter contains the results of the operation, as reported by the server.
	///If <see cref="ResultCode" /> is 0, <b>ResponseValue</b> is reporting a successful result for the given request. In cases where multiple extensions are implemented by a server, the extension in use can be identified via <see cref="ResponseName" />.
	///</remarks>
	public string ResponseValue {
		get {
			// Decodes anew on every access with the current Charset, so reading ResponseValue
			// twice decodes the bytes twice.
			return TextCodec.DecodeText(ResponseValueB, Charset);
		}
	}
}
}
