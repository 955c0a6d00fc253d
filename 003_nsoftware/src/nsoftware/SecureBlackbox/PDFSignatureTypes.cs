namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Signature types valued 0 to 3; pstUnknown is the default zero.
	/// </summary>
	public enum PDFSignatureTypes {
		pstUnknown,
		pstLegacy,
		pstPAdES,
		pstDocumentTimestamp
	}
}
