using System;
namespace nsoftware.@async.IPWorksEncrypt {
	/// <summary> Fired when a passphrase is needed during a signing or decryption operation. </summary>
	public class KeymgrKeyPassphraseEventArgs : EventArgs {
		internal string Charset = null;

		public string UserId {
			get { return _UserId; }
		}
		internal string _UserId = null;

		public string KeyId {
			get { return _KeyId; }
		}
		internal string _KeyId = null;

		/// <summary>
		/// This is the one property here that a handler can set. It starts null.
		/// </summary>
		public string Passphrase {
			get { return _Passphrase; }
			set { _Passphrase = value; }
		}
		internal string _Passphrase = null;

	}
}
