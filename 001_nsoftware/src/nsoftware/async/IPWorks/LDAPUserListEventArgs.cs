using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPUserList event.</summary>
public class LDAPUserListEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPUserListEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// Filled by the component; handlers read them only through the getters.
	/// </summary>
	internal string Charset;
	internal string _name;
	internal string _description;
	/// <summary>
	/// lastLogon stays a string, and this type does no date parsing.
	/// </summary>
	internal string _lastLogon;
	/// <summary>
	/// memberOf is a single string here, and this type does not split it into separate groups.
	/// </summary>
	internal string _memberOf;
	internal string _dn;
	/// <summary>The sAMAccountName value.</summary>
	public string name {
		get {
			return _name;
		}
	}
	/// <summary>The description value.</summary>
	public string description {
		get {
			return _description;
		}
	}
	/// <summary>The lastlogon value.</summary>
	public string lastLogon {
		get {
			return _lastLogon;
		}
	}
	/// <summary>The memberOf value.</summary>
	public string memberOf {
		get {
			return _memberOf;
		}
	}
	/// <summary>The distinguished name of the entry.</summary>
	public string dn {
		get {
			return _dn;
		}
	}
}
}
