namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Explicit powers of two let values be OR-ed into one mask.
	/// </summary>
	public enum KMIPObjectTypes {
		otUnknown = 0,
		otCertificate = 1,
		otSymmetricKey = 2,
		otPublicKey = 4,
		otPrivateKey = 8
	}
}
