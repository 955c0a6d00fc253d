namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>The symmetric algorithm used when encrypting the data.</summary>
   public enum ECCEncryptionAlgorithms {
      /// <summary>AES</summary>
      iesAES,
      /// <summary>TripleDES</summary>
      iesTripleDES,
      /// <summary>XOR</summary>
      iesXOR
   }
}
