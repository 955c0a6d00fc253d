namespace nsoftware.IPWorksEncrypt{
	/// <summary> 
	/// The block cipher mode in which to use the Rc4 class.
	/// </summary>
	public enum Rc4CipherModes
	{ ///<summary>CBC is used.</summary>
		/// <summary>
		/// Numbers run CBC 0 to CTS 4. cm8OFB is pinned at 5 and cm8CFB at 7, so 6 maps to no
		/// member. New modes should take explicit numbers so the existing values do not shift.
		/// </summary>
		cmCBC,
		///<summary>ECB is used.</summary>
		cmECB,
		///<summary>OFB is used.</summary>
		cmOFB,
		///<summary>CFB is used.</summary>
		cmCFB,
		///<summary>CTS is used.</summary>
		cmCTS,
		///<summary>OFB8 is used.</summary>
		cm8OFB=5,
		///<summary>CFB8 is used.</summary>
		cm8CFB=7 
	}

	/// <summary> 
	/// The data block padding mode in which to use the Rc4 class.
	/// </summary>
	public enum Rc4PaddingModes
	{
		///<summary>PKCS7 padding is used</summary>
		pmPKCS7,
		///<summary>Zeros padding is used</summary>
		pmZeros,
		///<summary>No padding is used</summary>
		pmNone,
		///<summary>ANSIX923 padding is used</summary>
		pmANSIX923,
		///<summary>ISO10126 padding is used</summary>
		pmISO10126 
	}

}
