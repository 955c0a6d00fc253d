/*
 * Names the target a password is requested for. PasswordTarget is read-only; Cancel starts false
 * and is the only value a handler can write back.
 */
using System;
namespace nsoftware.SecureBlackbox {
	/// <summary>
	///   Provides data for the DecryptionPasswordNeeded event.
	/// </summary>
	public class ArchivereaderDecryptionPasswordNeededEventArgs : EventArgs {
	
		internal string Charset = null;
		internal string _PasswordTarget = null;
		public string PasswordTarget { get { return _PasswordTarget; } }
		internal bool _Cancel = false;
public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
	
	}
	
}
