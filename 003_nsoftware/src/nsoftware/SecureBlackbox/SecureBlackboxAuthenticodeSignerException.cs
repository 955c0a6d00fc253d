/*
 * Exception type for the AuthenticodeSigner component. All four constructors pass straight to
 * SecureBlackboxException. The internal one builds the exception from a SecureBlackboxErrorBase.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox {
	[Serializable()]
	public class SecureBlackboxAuthenticodeSignerException : SecureBlackboxException
	{
    	
    	public SecureBlackboxAuthenticodeSignerException() : base()
		{

		}

		public SecureBlackboxAuthenticodeSignerException(string msg) : base(msg)
		{

		}

		public SecureBlackboxAuthenticodeSignerException(string msg, Exception e) : base(msg, e)
		{
    		
		}
		
		internal SecureBlackboxAuthenticodeSignerException(SecureBlackboxErrorBase e) : base(e)
		{
		}
	}
}
