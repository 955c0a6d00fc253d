/*
 * Delegate passing raw pointers for a certificate, chain element and data, with depth and an error
 * code.
 */
namespace talvilin
{

internal delegate void IRs(System.IntPtr CertHandle, int CertHandleType, int ChainIndex, System.IntPtr ChainElement, int Depth, System.IntPtr Data, System.IntPtr Reserved, int ErrorCode);
}
