namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Timestamp types valued 0 to 2; actUnknown is the zero default.
	/// </summary>
	public enum AuthenticodeSignerTimestampTypes {
		actUnknown,
		actLegacy,
		actTrusted
	}
}
