namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Three statuses: csUnknown is 0, csGood is 1 and csRevoked is 2.
	/// </summary>
	public enum CertStatuses {
		csUnknown,
		csGood,
		csRevoked
	}
}
