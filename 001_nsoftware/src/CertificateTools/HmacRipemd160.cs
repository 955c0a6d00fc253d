using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// HMAC over RIPEMD160 with a 64-byte block. A null key means an empty key.
	/// </summary>
	internal class HmacRipemd160 : HmacBase
	{
	
		///<summary>Constructs an instance of HMAC with RIPEMD-160.</summary>
		public HmacRipemd160() : this(null)
		{}

		///<summary>Constructs an instance of HMAC with RIPEMD-160 using the specified key.</summary>
		///<param name="key">Key used in calculation.</param>
		public HmacRipemd160(byte[] key) : base("RIPEMD160", key)
		{}
	}

}
