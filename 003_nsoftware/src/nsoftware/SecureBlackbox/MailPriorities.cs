namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Priorities from mpLowest at 0 to mpHighest at 4; mpNormal is 2.
	/// </summary>
	public enum MailPriorities {
		mpLowest,
		mpLow,
		mpNormal,
		mpHigh,
		mpHighest
	}
}
