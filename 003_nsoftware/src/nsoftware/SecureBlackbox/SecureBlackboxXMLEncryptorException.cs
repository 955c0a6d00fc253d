/*
 * Defines the XML encryptor's exception type with no members of its own; every constructor passes
 * its arguments straight to SecureBlackboxException.
 */
using Core;
using nsoftware.SecureBlackbox;
using System;
using System.Security.Permissions;

namespace nsoftware.SecureBlackbox {
	[Serializable]
	public class SecureBlackboxXMLEncryptorException : SecureBlackboxException {

		public SecureBlackboxXMLEncryptorException() : base()
		{
		}

		public SecureBlackboxXMLEncryptorException(string msg) : base(msg)
		{
		}


		public SecureBlackboxXMLEncryptorException(string msg, Exception e) : base(msg, e)
		{
		}

		/// <summary>
		/// These internal constructors wrap library error objects and can be called only from
		/// inside this assembly.
		/// </summary>
		internal SecureBlackboxXMLEncryptorException(Core.SecureBlackboxException2 e) : base(e)
		{
		}

		internal SecureBlackboxXMLEncryptorException(SecureBlackboxErrorBase e) : base(e)
		{
		}
	}
}
