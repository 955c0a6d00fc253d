/*
 * Enumerations for the asynchronous signing method, the requested operation, and which
 * certificates a request asks for, each numbered from zero.
 */
using System.Security.Cryptography;
using SBX509;
using SBCMS;

namespace Messaging
{
	public enum TSBDCAsyncSignMethod
	{
		asmPKCS1 = 0,
		asmPKCS7 = 1
	}

	public enum TSBDCOperation
	{
		dcUnknown = 0,
		dcRawSign = 1,
		dcPKCS7Sign = 2
	}

	public enum TSBDCRequestedCertificatesOption
	{
		rcoNone = 0,
		rcoSigningOnly = 1,
		rcoChain = 2,
		rcoAllAvailable = 3
	}

}
