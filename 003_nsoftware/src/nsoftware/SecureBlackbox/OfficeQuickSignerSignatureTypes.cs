namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Signature types valued 0 to 5; ostDefault holds zero.
	/// </summary>
	public enum OfficeQuickSignerSignatureTypes {
		ostDefault,
		ostBinaryCryptoAPI,
		ostBinaryXML,
		ostOpenXML,
		ostOpenXPS,
		ostOpenDocument
	}
}
