using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// HMAC over SHA-1 with a 64-byte block. A null key means an empty key.
	/// </summary>
	internal class HmacSha1 : HmacBase
	{

		///<summary>Constructs an instance of HMAC with SHA-1.</summary>
		public HmacSha1() : this(null)
		{}

		///<summary>Constructs an instance of HMAC with SHA-1 using the specified key.</summary>
		///<param name="key">Key used in calculation.</param>
		public HmacSha1(byte[] key) : base("SHA1", key)
		{}
	}

}
