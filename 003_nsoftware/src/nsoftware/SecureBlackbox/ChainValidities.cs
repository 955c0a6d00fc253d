namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Chain validity names valued 0 to 3; cvtCantBeEstablished is 3.
	/// </summary>
	public enum ChainValidities {
		cvtValid,
		cvtValidButUntrusted,
		cvtInvalid,
		cvtCantBeEstablished
	}
}
