/*
 * MIME content types for OCSP request and response bodies.
 */
namespace Core
{
	internal class OcspContentTypes
	{
		public const string OcspRequestContentType = "application/ocsp-request";
		public const string OcspResponseContentType = "application/ocsp-response";
	}
}
