using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// HMAC over SHA-224 with a 64-byte block. A null key means an empty key.
	/// </summary>
	internal class HmacSha224 : HmacBase
	{
	
		///<summary>Constructs an instance of HMAC with SHA-224.</summary>
		public HmacSha224() : this(null)
		{}

		///<summary>Constructs an instance of HMAC with SHA-224 using the specified key.</summary>
		///<param name="key">Key used in calculation.</param>
		public HmacSha224 (byte[] key) : base("SHA224", key)
		{}
	}

}
