/*
 * MIME type strings for OCSP request and response bodies.
 */
namespace App.Items
{
	/// <summary>Supplementary message types</summary>
	internal class OcspMimeTypes
	{
		public const string OcspRequestMime = "application/ocsp-request";
		public const string OcspResponseMime = "application/ocsp-response";
	}
}
