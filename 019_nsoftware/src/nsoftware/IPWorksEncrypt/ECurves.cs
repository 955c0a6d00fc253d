namespace nsoftware.IPWorksEncrypt{
	/// <summary> The kind of elliptic curve used in the key.</summary>
	public enum ECurves
	{ ///<summary>secp256r1</summary>
		/// <summary>
		/// Values count up from zero in declaration order (secp256r1 is 0), so new curves go at the
		/// end.
		/// </summary>
		secp256r1,
		///<summary>secp384r1</summary>
		secp384r1,
		///<summary>secp521r1</summary>
		secp521r1 
	}

}
