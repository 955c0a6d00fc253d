/*
 * No Sender; an Accept array takes the place of a ref flag, matching FireTLSCertValidate's shape.
 */
namespace CadesSigning
{
public delegate void TlsCertValidateHandler(string ServerHostname, string ServerIP, bool[] Accept);
}
