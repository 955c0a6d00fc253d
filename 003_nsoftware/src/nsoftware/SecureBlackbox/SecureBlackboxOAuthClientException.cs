// Absent from the first commit (issue 21): the OAuthClient component's exception, written from its callers (OAuthClient.cs
// wraps each library error in it), in the form of the other components' exceptions.
using System;

using Core;

namespace nsoftware.SecureBlackbox
{
	[Serializable]
	public class SecureBlackboxOAuthClientException : SecureBlackboxException
	{
		public SecureBlackboxOAuthClientException() : base() {}
		public SecureBlackboxOAuthClientException(String msg) : base(msg) {}
		public SecureBlackboxOAuthClientException(String msg, Exception e) : base(msg, e) {}
		internal SecureBlackboxOAuthClientException(Core.SecureBlackboxErrorBase e) : base(e) {}
	} // class SecureBlackboxOAuthClientException

} // namespace nsoftware.SecureBlackbox
