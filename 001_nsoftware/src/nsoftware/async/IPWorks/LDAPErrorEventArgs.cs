using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPError event.</summary>
public class LDAPErrorEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// Set by the component; read-only to handlers.
	/// </summary>
	internal string Charset;
	/// <summary>
	/// ErrorCode and Description arrive together, and this type keeps no link to the operation that
	/// failed.
	/// </summary>
	internal int _ErrorCode;
	internal string _Description;
	/// <summary>The error code.
	///</summary>
	/// <remarks>
	/// A numeric code indicating the type of error.
	///</remarks>
	public int ErrorCode {
		get {
			return _ErrorCode;
		}
	}
	/// <summary>A text description of the error.
	///</summary>
	/// <remarks>
	/// A human-readable text description of the error message.
	///</remarks>
	public string Description {
		get {
			return _Description;
		}
	}
}
}
