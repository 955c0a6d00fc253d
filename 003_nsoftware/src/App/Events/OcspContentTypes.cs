/*
 * MIME content-type strings for OCSP request and response bodies.
 */
namespace App.Events
{
    public class OcspContentTypes
    {
        public const string OcspRequest = "application/ocsp-request";
        public const string OcspResponse = "application/ocsp-response";
    }
}
