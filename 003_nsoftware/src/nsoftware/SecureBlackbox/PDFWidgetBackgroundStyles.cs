namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Background styles valued 0 to 2; pwbsDefault is zero.
	/// </summary>
	public enum PDFWidgetBackgroundStyles {
		pwbsDefault,
		pwbsNoBackground,
		pwbsCustom
	}
}
