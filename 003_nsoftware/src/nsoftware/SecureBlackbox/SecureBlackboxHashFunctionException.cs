/*
 * Defines the exception type that HashFunction throws. Its internal constructor wraps a core
 * SecureBlackboxException2, and its public constructors mirror the standard message and
 * inner-exception forms.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	[Serializable]
	public class SecureBlackboxHashFunctionException : SecureBlackboxException
	{	
		public SecureBlackboxHashFunctionException() {  
		}

		public SecureBlackboxHashFunctionException(String msg) : base(msg) {  
		} 

		public SecureBlackboxHashFunctionException(String msg, Exception e) : base(msg, e) {  
		}
		
		/// <summary>
		/// Every HashFunction member uses this constructor to convert a core error before
		/// rethrowing it.
		/// </summary>
		internal SecureBlackboxHashFunctionException(Core.SecureBlackboxException2 e) : base(e)  
		{
		}


	}
 }
