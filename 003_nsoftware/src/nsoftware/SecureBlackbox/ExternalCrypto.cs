namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Written from its callers (absent from the first commit): the public external-signing settings object. It wraps the core
	/// settings (Core.ExternalCryptoSettings) the engine holds, as CryptoKey wraps CryptoKey2. Only the members called.
	/// </summary>
	public class ExternalCrypto {
		private readonly Core.ExternalCryptoSettings impl;

		internal ExternalCrypto(Core.ExternalCryptoSettings impl) {
			this.impl = impl;
		}
	}
}
