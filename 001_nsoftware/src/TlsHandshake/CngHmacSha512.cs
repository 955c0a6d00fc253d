/*
 * Binds CngHmacAlgorithm to SHA512; the parameterless constructor gives an empty key.
 */
using System.Security.Cryptography;

using TlsHandshake;

namespace TlsHandshake
{
	internal class CngHmacSha512 : CngHmacAlgorithm
	{
		public CngHmacSha512() : this(null)
		{
		}

		public CngHmacSha512(byte[] key) : base("SHA512", key)
		{
		}
	}
}
