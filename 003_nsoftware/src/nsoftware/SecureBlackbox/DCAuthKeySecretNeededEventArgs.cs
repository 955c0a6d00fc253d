/*
 * Event data naming a key by id; KeySecret is writable, so a handler can supply the secret for
 * that key.
 */
using System;
namespace nsoftware.SecureBlackbox {
	public class DCAuthKeySecretNeededEventArgs : EventArgs 
	{
		internal string Charset;
		internal string _KeyId;
		internal string _KeySecret;
		public string KeyId
		{
			get { return _KeyId; }
		}
		public string KeySecret
		{
			get { return _KeySecret; }
			set
			{
				_KeySecret = value;
			}
		}
	}
}
