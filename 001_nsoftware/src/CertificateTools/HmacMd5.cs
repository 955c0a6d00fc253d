using System.Security.Cryptography;

namespace CertificateTools
{
	/// <summary>
	/// HMAC over MD5 with a 64-byte block. A null key means an empty key.
	/// </summary>
	internal class HmacMd5 : HmacBase
	{
	
		///<summary>Constructs an instance of HMAC with MD5.</summary>
		public HmacMd5() : this(null)
		{}

		///<summary>Constructs an instance of HMAC with MD5 using the specified key.</summary>
		///<param name="key">Key used in calculation.</param>
		public HmacMd5(byte[] key) : base("MD5", key)
		{}
	}

}
