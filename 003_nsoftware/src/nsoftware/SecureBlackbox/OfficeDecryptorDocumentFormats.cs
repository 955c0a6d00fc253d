namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Document formats valued 0 to 4; odfUnknown is zero.
	/// </summary>
	public enum OfficeDecryptorDocumentFormats {
		odfUnknown,
		odfBinary,
		odfOpenXML,
		odfOpenXPS,
		odfOpenDocument
	}
}
