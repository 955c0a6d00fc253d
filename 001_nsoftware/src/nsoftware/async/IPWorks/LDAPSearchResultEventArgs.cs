using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPSearchResult event.</summary>
public class LDAPSearchResultEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPSearchResultEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// The component fills these for each returned entry; they are read-only to handlers.
	/// </summary>
	internal string Charset;
	/// <summary>
	/// MessageId groups this entry with its Search call when several searches run at once.
	/// </summary>
	internal int _MessageId;
	internal string _DN;
	/// <summary>An identifier that indicates the Search Method to which this is a response.
	///</summary>
	/// <remarks>
	/// An identifier that indicates the Search method to which this is a response.
	///</remarks>
	public int MessageId {
		get {
			return _MessageId;
		}
	}
	/// <summary>The distinguished name of the LDAP record.
	///</summary>
	/// <remarks>
	/// The distinguished name of the LDAP record returned in the search result.
	///</remarks>
	public string DN {
		get {
			return _DN;
		}
	}
}
}
