namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Same six names and values as OfficeQuickSignerSignatureTypes.
	/// </summary>
	public enum OfficeSignatureTypes {
		ostDefault,
		ostBinaryCryptoAPI,
		ostBinaryXML,
		ostOpenXML,
		ostOpenXPS,
		ostOpenDocument
	}
}
