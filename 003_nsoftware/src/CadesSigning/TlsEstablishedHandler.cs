/*
 * No Sender; matches the host-keyed FireTLSEstablished members, with Abort as a writable array.
 */
using System;

namespace CadesSigning
{
public delegate void TlsEstablishedHandler(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
}
