using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPSSLStatus event.</summary>
public class LDAPSSLStatusEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPSSLStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// Filled by the component; handlers only read Message.
	/// </summary>
	internal string Charset;
	/// <summary>
	/// No status code comes with this event, so this type offers only text.
	/// </summary>
	internal string _Message;
	/// <summary>Information regarding the SSL Connection.
	///</summary>
	/// <remarks>
	/// This parameter contains information about the SSL connection status. For example, <b>
	///Certificate Validated</b> indicates successful negotiation of a secure connection.
	///</remarks>
	public string Message {
		get {
			return _Message;
		}
	}
}
}
