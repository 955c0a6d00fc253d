namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Six levels, from jaslUnknown at 0 to jaslBaselineLTA at 5.
	/// </summary>
	public enum JAdESSignatureLevels {
		jaslUnknown,
		jaslGeneric,
		jaslBaselineB,
		jaslBaselineT,
		jaslBaselineLT,
		jaslBaselineLTA
	}
}
