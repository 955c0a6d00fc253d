using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPConnectionStatus event.</summary>
public class LDAPConnectionStatusEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPConnectionStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// The component fills these fields, and the class has no setters, so handlers cannot change
	/// them.
	/// </summary>
	internal string Charset;
	/// <summary>
	/// ConnectionEvent names the step that occurred. StatusCode and Description belong to that same
	/// step, and zero means success.
	/// </summary>
	internal string _ConnectionEvent;
	internal int _StatusCode;
	/// <summary>
	/// Description is kept as given by the server; this type builds no text from StatusCode.
	/// </summary>
	internal string _Description;
	/// <summary>This message indicates what event has occurred.
	///</summary>
	/// <remarks>
	/// This parameter describes the event that has occurred. For example, this parameter will return 'connected' when 
	///the LDAP component completes the connection process and is available for communication.
	///</remarks>
	public string ConnectionEvent {
		get {
			return _ConnectionEvent;
		}
	}
	/// <summary>A numeric code indicating the result of an event.
	///</summary>
	/// <remarks>
	/// A numeric code indicating the result of the event returned in the <see cref="ConnectionEvent"/> parameter. A zero value indicates a successful event, any non-zero value indicates an error.
	///</remarks>
	public int StatusCode {
		get {
			return _StatusCode;
		}
	}
	/// <summary>A human-readable description of an event.
	///</summary>
	/// <remarks>
	/// A human-readable description of an event, as reported by the LDAP server. This parameter should be checked for 
	///an explanatory message should another event (i.e. <see cref="LDAPDisconnectedEventArgs"/>) be received subsequently.
	///</remarks>
	public string Description {
		get {
			return _Description;
		}
	}
}
}
