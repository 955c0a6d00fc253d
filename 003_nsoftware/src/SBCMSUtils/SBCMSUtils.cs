/*
 * Declares the callback that hands a certificate lookup to a handler, which returns a match
 * through the ref Cert.
 */
namespace SBCMSUtils
{
	using System;

	using SBX509;
	using SBCustomCertStorage;

	using SBUtils;

	public delegate void TSBCMSCertificateNeededEvent(System.Object Sender, TElCertificateLookup Lookup, ref TElX509Certificate Cert);
}
