namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Resolve modes valued 0 to 3; dmAuto is the default zero.
	/// </summary>
	public enum DNSResolveModes {
		dmAuto,
		dmPlatform,
		dmOwn,
		dmOwnSecure
	}
}
