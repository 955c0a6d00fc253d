using System.IO;

namespace FtpClient {
	/// <summary>
	/// A stream the application hands to a component for downloads or uploads; the components cast
	/// the Stream they are given to this type.
	/// </summary>
	internal abstract class MessageStream : Stream {
	}
}
