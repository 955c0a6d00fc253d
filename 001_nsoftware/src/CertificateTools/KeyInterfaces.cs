namespace CertificateTools
{
	/// <summary>
	/// Public key as KeyFactory.GeneratePublic returns it and the certificate/key-store code passes it on (RSA, DSA,
	/// EC and EdDSA public keys); callers test the concrete type or the key interface it implements.
	/// </summary>
	internal interface AsymmetricKey
	{
	}

	/// <summary>
	/// Private key as KeyFactory.GeneratePrivate returns it (RSA, DSA, EC private keys); callers test the concrete type
	/// or the key interface it implements.
	/// </summary>
	internal interface AsymmetricKeyHandle
	{
	}
}
