using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// HMAC over SHA-512 with a 128-byte block. A null key means an empty key.
	/// </summary>
	internal class HmacSha512 : HmacBase
	{
	
		///<summary>Constructs an instance of HMAC with SHA-512.</summary>
		public HmacSha512() : this(null)
		{}

		///<summary>Constructs an instance of HMAC with SHA-512 using the specified key.</summary>
		///<param name="key">Key used in calculation.</param>
		public HmacSha512(byte[] key) : base("SHA512", key)
		{}
	}
}
