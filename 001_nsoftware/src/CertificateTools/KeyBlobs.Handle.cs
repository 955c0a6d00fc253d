namespace CertificateTools {
	/// <summary>
	/// The private-key object the stores hand out for a key blob (GetAsymmetricKey / OpenChannel):
	/// RSA and DSA blobs go through their key factory, so callers find the RSA/DSA key interfaces;
	/// EdDSA blobs are handed out as an EdPrivateKey, EC blobs are their own handle.
	/// </summary>
	internal partial class AsymmetricKeyBase : AsymmetricKeyHandle {
		public AsymmetricKeyHandle GetHandle() {
			RsaKeyBlob rsa = this as RsaKeyBlob;
			if (rsa != null) {
				if (rsa.P == null || rsa.Q == null || rsa.DP == null || rsa.DQ == null || rsa.InverseQ == null)
					return KeyCodec.CreateProvider("RSA").GeneratePrivate(new RsaPrivateKeySpec(rsa.Modulus, rsa.D));
				return KeyCodec.CreateProvider("RSA").GeneratePrivate(new RsaPrivateCrtKeySpec(rsa.Modulus, rsa.Exponent, rsa.D,
					rsa.P, rsa.Q, rsa.DP, rsa.DQ, rsa.InverseQ));
			}
			DsaKeyBlob dsa = this as DsaKeyBlob;
			if (dsa != null) {
				return KeyCodec.CreateProvider("DSA").GeneratePrivate(new DsaPrivateKeySpec(dsa.X, dsa.P, dsa.Q, dsa.G));
			}
			EdKeyBlob ed = this as EdKeyBlob;
			if (ed != null) {
				return new EdPrivateKey(ed);
			}
			return this;
		}
	}

	/// <summary>The EdDSA private key of a store (Certificate2.GetPrivateKey for key algorithm 4).</summary>
	internal class EdPrivateKey : AsymmetricKeyHandle {
		private readonly EdKeyBlob key;

		public EdPrivateKey(EdKeyBlob key) { this.key = key; }

		/// <summary>The key's curve name (Ed25519, Ed448), as the certificate reports it.</summary>
		public string ToText() { return key.CurveName; }
	}
}
