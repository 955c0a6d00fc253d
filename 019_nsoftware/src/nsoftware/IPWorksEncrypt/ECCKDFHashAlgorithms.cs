namespace nsoftware.IPWorksEncrypt {
   /// <summary>The hash algorithm for key derivation function.</summary>
   public enum ECCKDFHashAlgorithms {
      /// <summary>SHA-1</summary>
      iesSHA1,
      /// <summary>SHA-224</summary>
      iesSHA224,
      /// <summary>SHA-256</summary>
      iesSHA256,
      /// <summary>SHA-384</summary>
      iesSHA384,
      /// <summary>SHA-512</summary>
      iesSHA512
   }
}
