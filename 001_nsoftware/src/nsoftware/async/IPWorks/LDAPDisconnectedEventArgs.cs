using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPDisconnected event.</summary>
public class LDAPDisconnectedEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPDisconnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// The component fills these before the handler runs, and the getters are read-only.
	/// </summary>
	internal string Charset;
	/// <summary>
	/// Zero means a normal close, so a handler that treats every disconnect as an error should test
	/// this first.
	/// </summary>
	internal int _StatusCode;
	internal string _Description;
	/// <summary>A numeric code indicating the reason for this event.
	///</summary>
	/// <remarks>
	/// A numeric code indicating the reason for the disconnection. 0 signifies normal disconnection, and all other values indicate an error.
	///</remarks>
	public int StatusCode {
		get {
			return _StatusCode;
		}
	}
	/// <summary>A human-readable message describing the reason for the disconnection.
	///</summary>
	/// <remarks>
	/// A description of the connection related event, as reported by the host.
	///</remarks>
	public string Description {
		get {
			return _Description;
		}
	}
}
}
