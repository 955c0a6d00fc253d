/*
 * Serializable SecureBlackboxException subtype with the usual empty, message and
 * message-plus-inner constructors, plus an internal one that wraps a Core.SecureBlackboxErrorBase.
 */
namespace nsoftware.SecureBlackbox
{
	
	
	[System.Serializable]
	public class SecureBlackboxPublicKeyCryptoException : SecureBlackboxException
	{
		public SecureBlackboxPublicKeyCryptoException()
		{
		}
		
		public SecureBlackboxPublicKeyCryptoException(System.String msg):base(msg)
		{
		}
		
		public SecureBlackboxPublicKeyCryptoException(System.String msg, System.Exception e):base(msg, e)
		{
		}
		
		internal SecureBlackboxPublicKeyCryptoException(Core.SecureBlackboxErrorBase e):base(e)
		{
		}
	}
}
