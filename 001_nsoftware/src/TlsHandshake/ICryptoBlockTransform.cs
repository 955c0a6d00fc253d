/*
 * Extends ICryptoTransform and IDisposable with getting and setting the key bytes.
 */
using System.Security.Cryptography;
using System;

namespace TlsHandshake {
public interface ICryptoBlockTransform : System.Security.Cryptography.ICryptoTransform, System.IDisposable {
	byte[] GetKey();
	void SetKey(byte[] key);
}
}
