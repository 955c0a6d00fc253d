namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Two versions: javUnknown is 0 and jav111 is 1.
	/// </summary>
	public enum JAdESVersions {
		javUnknown,
		jav111
	}
}
