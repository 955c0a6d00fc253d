using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPSearchResultReference event.</summary>
public class LDAPSearchResultReferenceEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPSearchResultReferenceEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// Set by the component; handlers only read these values.
	/// </summary>
	internal string Charset;
	/// <summary>
	/// MessageId ties the referral to the Search call that returned it.
	/// </summary>
	internal int _MessageId;
	/// <summary>
	/// This type does no parsing or checking of the URL.
	/// </summary>
	internal string _LdapUrl;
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
	/// <summary>The LDAP referral information.
	///</summary>
	/// <remarks>
	/// The LDAP referral information. This value should contain a valid LDAP URL. The component's Connect method is designed to accept a valid LDAP URL in its ldapUrl parameter, and the returned string may be passed to it.
	///</remarks>
	public string LdapUrl {
		get {
			return _LdapUrl;
		}
	}
}
}
