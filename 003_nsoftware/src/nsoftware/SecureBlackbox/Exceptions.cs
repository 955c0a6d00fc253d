/*
 * Declares a design-time type editor for the FTP client and the FTPServer exception type, whose
 * constructors all go to SecureBlackboxException base constructors.
 */
using System;

namespace nsoftware.SecureBlackbox {

	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutFTPClientTypeEditor : Core.TypeEditorBase {
		public AboutFTPClientTypeEditor() {
		}
	}

	/// <summary>
	/// Exceptions thrown by SecureBlackbox FTPServer.
	/// </summary>
	[Serializable]
	public class SecureBlackboxFTPServerException : SecureBlackboxException {
		public SecureBlackboxFTPServerException() {
		}

		public SecureBlackboxFTPServerException(string msg) : base(msg) {
		}

		public SecureBlackboxFTPServerException(string msg, Exception e) : base(msg, e) {
		}

		/// <summary>
		/// Being internal, only this assembly can build the exception from a
		/// Core.SecureBlackboxException2.
		/// </summary>
		internal SecureBlackboxFTPServerException(Core.SecureBlackboxException2 e) : base(e) {
		}
	}
}
