using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// HMAC over SHA-256 with a 64-byte block. A null key means an empty key.
	/// </summary>
	internal class HmacSha256 : HmacBase
	{
	
		///<summary>Constructs an instance of HMAC with SHA-256.</summary>
		public HmacSha256(): this(null)
		{}

		///<summary>Constructs an instance of HMAC with SHA-256 using the specified key.</summary>
		///<param name="key">Key used in calculation.</param>
		public HmacSha256(byte[] key) : base("SHA256", key)
		{}
	}
}
