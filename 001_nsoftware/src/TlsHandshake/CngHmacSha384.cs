/*
 * Binds CngHmacAlgorithm to SHA384; the parameterless constructor gives an empty key.
 */
using System.Security.Cryptography;

using TlsHandshake;

namespace TlsHandshake
{
	internal class CngHmacSha384 : CngHmacAlgorithm
	{
		public CngHmacSha384() : this(null)
		{
		}

		public CngHmacSha384(byte[] key) : base("SHA384", key)
		{
		}
	}
}
