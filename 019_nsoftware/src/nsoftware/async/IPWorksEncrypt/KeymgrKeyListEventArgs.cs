/*
 * Describes one key to a key-list event handler, covering its identity, fingerprint, whether a
 * secret key is present, and its public-key parameters. Properties are read-only outside the
 * assembly and are set through the internal underscore fields; unset values stay null, false or
 * zero.
 */
using System;
namespace nsoftware.@async.IPWorksEncrypt {
	public class KeymgrKeyListEventArgs : EventArgs {
		internal string Charset = null;

		public string UserId {
			get { return _UserId; }
		}
		internal string _UserId = null;

		public string KeyId {
			get { return _KeyId; }
		}
		internal string _KeyId = null;

		public string Fingerprint {
			get { return _Fingerprint; }
		}
		internal string _Fingerprint = null;

		public bool HasSecretKey {
			get { return _HasSecretKey; }
		}
		internal bool _HasSecretKey = false;

		public string PublicKeyAlgorithm {
			get { return _PublicKeyAlgorithm; }
		}
		internal string _PublicKeyAlgorithm = null;

		public int PublicKeyLength {
			get { return _PublicKeyLength; }
		}
		internal int _PublicKeyLength = 0;

		public string Curve {
			get { return _Curve; }
		}
		internal string _Curve = null;

	}
}
