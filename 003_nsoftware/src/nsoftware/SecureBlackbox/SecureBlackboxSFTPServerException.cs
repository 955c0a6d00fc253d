/*
 * A serializable SFTP server exception type whose four constructors pass a message, an inner
 * exception or an internal error object straight to SecureBlackboxException.
 */
using System;
using Core;

namespace nsoftware.SecureBlackbox {
    [Serializable]
	/// <exclude/>  
	public class SecureBlackboxSFTPServerException : SecureBlackboxException {
        
		public SecureBlackboxSFTPServerException() {}
		public SecureBlackboxSFTPServerException(string msg) : base(msg) {}
		public SecureBlackboxSFTPServerException(string msg, Exception e) : base(msg, e) {}
		internal SecureBlackboxSFTPServerException(SecureBlackboxErrorBase e) : base(e) {}
	}
}
