namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Formats numbered like OfficeDecryptorDocumentFormats, with odfOpenXML as 2.
	/// </summary>
	public enum OfficeEncryptorDocumentFormats {
		odfUnknown,
		odfBinary,
		odfOpenXML,
		odfOpenXPS,
		odfOpenDocument
	}
}
