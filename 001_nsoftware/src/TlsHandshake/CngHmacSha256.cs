/*
 * Binds CngHmacAlgorithm to SHA256; the parameterless constructor gives an empty key.
 */
using System.Security.Cryptography;

using TlsHandshake;

namespace TlsHandshake
{
	internal class CngHmacSha256 : CngHmacAlgorithm
	{
		public CngHmacSha256() : this(null)
		{
		}

		public CngHmacSha256(byte[] key) : base("SHA256", key)
		{
		}
	}
}
