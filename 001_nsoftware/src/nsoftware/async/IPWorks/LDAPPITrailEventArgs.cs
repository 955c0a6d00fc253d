using System.Threading;
using nsoftware.@async.IPWorks;
using Common;

namespace nsoftware.@async.IPWorks {
///<summary>The event arguments for the LDAPPITrail event.</summary>
public class LDAPPITrailEventArgs : AsyncEventArgs {
	/// <summary>Creates a new instance of this type.</summary>
	public LDAPPITrailEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
	}
	/// <summary>
	/// The component fills these for each traced message, and the getters give handlers no way to
	/// change them.
	/// </summary>
	internal string Charset;
	/// <summary>
	/// Direction is a plain int, and this type defines no names for its values.
	/// </summary>
	internal int _Direction;
	internal string _Description;
	/// <summary>
	/// Message is a string even for binary traffic. Decode the Base64 before treating it as
	/// protocol bytes.
	/// </summary>
	internal string _Message;
	/// <summary>Indicates whether the message was sent or received.
	///</summary>
	/// <remarks>
	/// This parameter indicates whether the message was sent and received. In each case the PITrail provides a human-readable interpretation of the message followed by a colon and then a hex dump of the raw message or the Base64 encoded equivalent.
	///</remarks>
	public int Direction {
		get {
			return _Direction;
		}
	}
	/// <summary>A textual interpretation of the trail message.
	///</summary>
	/// <remarks>
	/// A textual interpretation of the trail message.
	///<para>This parameter returns the message <i>type</i> but not the contents. For example, an extended request may be returned as 'ExtendedRequest:302E0201010330010D9F33BF' where '302E0201010330010D9F33BF' is the hex representation of the extended request itself.</para>
	///	///</remarks>
	public string Description {
		get {
			return _Description;
		}
	}
	/// <summary>The actual data transmitted.
	///</summary>
	/// <remarks>
	/// If the message is a human-readable string (such as an Extended Request) the actual string is returned here as well as the <i>Description</i> parameter. On the other hand, if the message is not a human-readable string (such as a binary protocol message), the Message parameter will contain a Base64 encoded string of the raw data.
	///</remarks>
	public string Message {
		get {
			return _Message;
		}
	}
}
}
