namespace CertificateTools {
	// SHAKE256 (FIPS 202) with a settable output length in bits (Ed448 takes 912, KMAC its own).
	internal class ShakeHash : KeccakDigest {
		public ShakeHash() : base(512, 0x1F) { }

		public void SetOutputBits(int bits) { HashSizeValue = bits; }
		public void _7yf(int bits) { SetOutputBits(bits); }
	}
}
