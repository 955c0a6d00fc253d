namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Two sign methods: asmdPKCS1 is 0 and asmdPKCS7 is 1.
	/// </summary>
	public enum AsyncSignMethods {
		asmdPKCS1,
		asmdPKCS7
	}
}
