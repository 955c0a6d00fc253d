namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Nine levels valued 0 to 8; paslLTV, listed last, is 8.
	/// </summary>
	public enum PAdESSignatureLevels {
		paslUnknown,
		paslGeneric,
		paslBaselineB,
		paslBaselineT,
		paslBaselineLT,
		paslBaselineLTA,
		paslBES,
		paslEPES,
		paslLTV
	}
}
