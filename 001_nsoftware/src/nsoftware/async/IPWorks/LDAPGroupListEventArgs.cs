using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPGroupList event.</summary>
public class LDAPGroupListEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPGroupListEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// Filled by the component; handlers only read them through the getters below.
	/// </summary>
	internal string Charset;
	internal string _name;
	internal string _description;
	/// <summary>
	/// All three values are plain strings, and this type applies no decoding step to them.
	/// </summary>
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
	/// <summary>The distinguished name of the entry.</summary>
	public string dn {
		get {
			return _dn;
		}
	}
}
}
