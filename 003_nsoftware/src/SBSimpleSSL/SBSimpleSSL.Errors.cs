// Absent from the first commit: the simple SSL client's error classes, written from their callers (TElHTTPSClient
// catches EElSimpleSSLClientError around Open and raises EElSSLClientConnectionLostError when the connection goes).
using System;
using SBBaseClasses;

namespace SBSimpleSSL
{
	public class EElSimpleSSLClientError : ESecureBlackboxError
	{
		public EElSimpleSSLClientError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElSimpleSSLClientError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
	}

	public class EElSSLClientConnectionLostError : EElSimpleSSLClientError
	{
		public EElSSLClientConnectionLostError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElSSLClientConnectionLostError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
	}
}
