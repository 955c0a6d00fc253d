/*
 * Serializable exception with parameterless, message and message-plus-inner constructors, plus an
 * internal one passing a Core.SecureBlackboxException2 to the base class.
 */
using System;

namespace nsoftware.SecureBlackbox {
	[Serializable]
	public class SecureBlackboxArchiveWriterException : SecureBlackboxException {

		public SecureBlackboxArchiveWriterException() {}

		public SecureBlackboxArchiveWriterException(string msg) : base(msg) {}

		public SecureBlackboxArchiveWriterException(string msg, Exception e) : base(msg,e) {}

		internal SecureBlackboxArchiveWriterException(Core.SecureBlackboxException2 e) : base(e) {}
	}
}
