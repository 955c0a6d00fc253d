using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPComputerList event.</summary>
public class LDAPComputerListEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPComputerListEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// The component fills these fields before raising the event. Handlers read them only through
	/// the getters below, and none of the getters can change them.
	/// </summary>
	internal string Charset;
	internal string _name;
	internal string _operatingSystem;
	internal string _lastLogon;
	/// <summary>
	/// The logon count is numeric, while lastLogon stays a string, and this type does no date
	/// parsing.
	/// </summary>
	internal int _logonCount;
	internal string _dn;
	/// <summary>The sAMAccountName value.</summary>
	public string name {
		get {
			return _name;
		}
	}
	/// <summary>The operatingSystem value.</summary>
	public string operatingSystem {
		get {
			return _operatingSystem;
		}
	}
	/// <summary>The lastlogon value.</summary>
	public string lastLogon {
		get {
			return _lastLogon;
		}
	}
	/// <summary>The logoncount value.</summary>
	public int logonCount {
		get {
			return _logonCount;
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
