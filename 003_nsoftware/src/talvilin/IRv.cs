/*
 * Struct holding a string, a DateTime, a byte array and an array of X509 certificates.
 */
namespace talvilin
{

internal struct IRv
{
	internal string M;
	internal System.DateTime f;
	internal byte[] P;
	internal SBX509.TElX509Certificate[] gtw;
}
}
