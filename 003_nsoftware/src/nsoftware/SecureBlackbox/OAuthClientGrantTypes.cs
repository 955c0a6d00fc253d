namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Seven grant types, from ogtAuthorizationCode at 0 to ogtHybridAll at 6.
	/// </summary>
	public enum OAuthClientGrantTypes {
		ogtAuthorizationCode,
		ogtImplicit,
		ogtPasswordCredentials,
		ogtClientCredentials,
		ogtHybridIdToken,
		ogtHybridToken,
		ogtHybridAll
	}
}
