using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPSearchComplete event.</summary>
public class LDAPSearchCompleteEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPSearchCompleteEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// Filled by the component; read-only to handlers.
	/// </summary>
	internal string Charset;
	/// <summary>
	/// MessageId matches the Search call that finished, so results from concurrent searches can be
	/// grouped by it.
	/// </summary>
	internal int _MessageId;
	internal string _DN;
	/// <summary>
	/// ResultCode here is the final status of the search, not the status of any single returned
	/// entry.
	/// </summary>
	internal int _ResultCode;
	internal string _ResultDescription;
	/// <summary>The function to which this is a response.
	///</summary>
	/// <remarks>
	/// An identifier that indicates the Search method to which this is a response.
	///</remarks>
	public int MessageId {
		get {
			return _MessageId;
		}
	}
	/// <summary>The distinguished name, if any, being inserted or updated.
	///</summary>
	/// <remarks>
	/// This parameter returns the distinguished name of the LDAP record, if any, being inserted or updated.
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
	/// This parameter returns a human-readable description of the status code.
	///</remarks>
	public string ResultDescription {
		get {
			return _ResultDescription;
		}
	}
}
}
