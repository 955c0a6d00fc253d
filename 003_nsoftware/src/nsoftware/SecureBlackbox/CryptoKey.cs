namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Written from its callers (absent from the first commit): the public key object of the crypto components. It wraps the
	/// core key (Core.CryptoKey2) the engines hold; the components wrap what the engine returns and hand back Unwrap().
	/// Only the members called.
	/// </summary>
	public class CryptoKey {
		private readonly Core.CryptoKey2 impl;

		internal CryptoKey(Core.CryptoKey2 impl) {
			this.impl = impl;
		}

		internal Core.CryptoKey2 Unwrap() {
			return impl;
		}

		public CryptoKey Clone() {
			return new CryptoKey((Core.CryptoKey2)impl.CloneItem());
		}
	}
}
