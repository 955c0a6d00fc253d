namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Image types: pwitJPEG2000 is 0, pwitJPEG is 1 and pwitCustom is 2, so the zero default is
	/// pwitJPEG2000.
	/// </summary>
	public enum PDFWidgetImageTypes {
		pwitJPEG2000,
		pwitJPEG,
		pwitCustom
	}
}
