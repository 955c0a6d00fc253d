using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPConnected event.</summary>
public class LDAPConnectedEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPConnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// Only the component fills these fields; the getters below expose them read-only.
	/// </summary>
	internal string Charset;
	/// <summary>
	/// Both values describe a single connection attempt, and nothing in this type updates them
	/// after the event is raised.
	/// </summary>
	internal int _StatusCode;
	internal string _Description;
	/// <summary>A numeric code indicating the success or failure of the connection attempt.
	///</summary>
	/// <remarks>
	/// This is the numeric status code returned by the server. Zero indicates success, and all other values 
	///indicate failure. If this parameter is zero when the event fires, the <see cref="Description"/> parameter will also contain information regarding the status of the connection.
	/// </remarks>
	public int StatusCode {
		get {
			return _StatusCode;
		}
	}
	/// <summary>A description of the result of the connection attempt.
	///</summary>
	/// <remarks>
	/// A description of the status code returned by the LDAP server upon completing the connection attempt. If the <see cref="StatusCode"/> parameter is non-zero, this parameter will describe the nature of the error. 
	///</remarks>
	public string Description {
		get {
			return _Description;
		}
	}
}
}
