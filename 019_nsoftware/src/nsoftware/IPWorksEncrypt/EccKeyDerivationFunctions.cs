namespace nsoftware.IPWorksEncrypt{
	/// <summary> The key derivation function to use to derive the symmetric key from the shared secret.</summary>
	public enum EccKeyDerivationFunctions
	{ ///<summary>SHA-1 is used to derive the key.</summary>
		/// <summary>
		/// Each value's number is its position, from ekdSHA1 at 0 to ekdTLS at 12. Inserting or
		/// reordering members renumbers every later entry and changes the meaning of any stored or
		/// exchanged number. Add new functions only after ekdTLS, or give them explicit values.
		/// </summary>
		ekdSHA1,
		///<summary>SHA-256 is used to derive the key.</summary>
		ekdSHA256,
		///<summary>SHA-384 is used to derive the key.</summary>
		ekdSHA384,
		///<summary>SHA-512 is used to derive the key.</summary>
		ekdSHA512,
		///<summary>MD2 is used to derive the key.</summary>
		ekdMD2,
		///<summary>MD4 is used to derive the key.</summary>
		ekdMD4,
		///<summary>MD5 is used to derive the key.</summary>
		ekdMD5,
		///<summary>HMAC-SHA-1 is used to derive the key.</summary>
		ekdHMACSHA1,
		///<summary>HMAC-SHA-256 is used to derive the key.</summary>
		ekdHMACSHA256,
		///<summary>HMAC-SHA-384 is used to derive the key.</summary>
		ekdHMACSHA384,
		///<summary>HMAC-SHA-512 is used to derive the key.</summary>
		ekdHMACSHA512,
		///<summary>HMAC-MD5 is used to derive the key.</summary>
		ekdHMACMD5,
		///<summary>TLS is used to derive the key.</summary>
		ekdTLS 
	}

}
