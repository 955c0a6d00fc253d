using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPResult event.</summary>
public class LDAPResultEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPResultEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// Filled by the component; there are no setters, so handlers can only read these values.
	/// </summary>
	internal string Charset;
	/// <summary>
	/// MessageId matches the Add, Delete, Bind, Unbind, Modify or ModifyDN call, so a handler can
	/// tell overlapping requests apart.
	/// </summary>
	internal int _MessageId;
	/// <summary>
	/// DN may be absent when the operation touched no entry.
	/// </summary>
	internal string _DN;
	internal int _ResultCode;
	internal string _ResultDescription;
	/// <summary>The function to which this is a response.
	///</summary>
	/// <remarks>
	/// An identifier that indicates the <b>Add</b>, <b>Delete</b>, <b>Bind</b>, <b>Unbind</b>, <b>Modify</b> or <b>ModifyDN</b> (aka <b>Rename</b>) method to which this is a response.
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
