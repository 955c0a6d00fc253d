using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// HMAC over SHA-384 with a 128-byte block. A null key means an empty key.
	/// </summary>
	internal class HmacSha384 : HmacBase
	{
	
		///<summary>Constructs an instance of HMAC with SHA-384.</summary>
		public HmacSha384() : this(null)
		{}

		///<summary>Constructs an instance of HMAC with SHA-384 using the specified key.</summary>
		///<param name="key">Key used in calculation.</param>
		public HmacSha384(byte[] key) : base("SHA384", key)
		{}
	}
}
