namespace nsoftware.IPWorksEncrypt {
   /// <summary>The EzCrypt encryption algorithm to be used.</summary>
   public enum EzCryptAlgorithms {
      /// <summary>AES</summary>
      ezAES,
      /// <summary>Blowfish</summary>
      ezBlowfish,
      /// <summary>CAST</summary>
      ezCAST,
      /// <summary>DES (Insecure)</summary>
      ezDES,
      /// <summary>IDEA</summary>
      ezIDEA,
      /// <summary>RC2 (Insecure)</summary>
      ezRC2,
      /// <summary>RC4 (Insecure)</summary>
      ezRC4,
      /// <summary>TEA</summary>
      ezTEA,
      /// <summary>TripleDES</summary>
      ezTripleDES,
      /// <summary>Twofish 128</summary>
      ezTwofish,
      /// <summary>Rijndael (AES)</summary>
      ezRijndael,
      /// <summary>ChaCha20 (ChaCha Poly1305)</summary>
      ezChaCha,
      /// <summary>XSalsa 20 (XSalsa 20 Poly1305)</summary>
      ezXSalsa20
   }
}
