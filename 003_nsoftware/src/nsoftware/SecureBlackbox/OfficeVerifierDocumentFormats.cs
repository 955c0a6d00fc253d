namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Formats numbered like OfficeSignerDocumentFormats, with odfBinary as 1.
	/// </summary>
	public enum OfficeVerifierDocumentFormats {
		odfUnknown,
		odfBinary,
		odfOpenXML,
		odfOpenXPS,
		odfOpenDocument
	}
}
