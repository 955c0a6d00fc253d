namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Four signature type names; castUnknown, listed first, gets value zero.
	/// </summary>
	public enum ASiCSignatureTypes {
		castUnknown,
		castCAdES,
		castXAdES,
		castTimestamp
	}
}
