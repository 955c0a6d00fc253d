namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Keep-alive policies valued 0 to 3; ckapStandardDefined is the zero default.
	/// </summary>
	public enum HTTPClientKeepAlivePolicies {
		ckapStandardDefined,
		ckapPreferKeepAlive,
		ckapRelyOnServer,
		ckapKeepAlivesDisabled
	}
}
