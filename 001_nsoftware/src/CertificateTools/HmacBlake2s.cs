using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// HMAC over BLAKE2S with a 64-byte block. CreateByName has no name for this class.
	/// </summary>
	internal class HmacBlake2s : HmacBase
	{
	
		///<summary>Constructs an instance of HMAC with BLAKE2S.</summary>
		public HmacBlake2s() : this(null)
		{}

		///<summary>Constructs an instance of HMAC with BLAKE2S using the specified key.</summary>
		///<param name="key">Key used in calculation.</param>
		public HmacBlake2s(byte[] key) : base("BLAKE2S", key)
		{}
	}
}
