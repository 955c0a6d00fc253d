/*
 * Declares a callback with host, TLS version, cipher suite and connection ID but no sender; Abort
 * is a writable array.
 */
using System;
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void TlsEstablishedEventHandler(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
}
