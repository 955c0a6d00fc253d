namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Encodings: etTTLV is 0, etXML is 1 and etJSON is 2.
	/// </summary>
	public enum KMIPClientEncodings {
		etTTLV,
		etXML,
		etJSON
	}
}
