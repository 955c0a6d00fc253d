namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>The hash algorithm to be used when signing.</summary>
   public enum HashAlgorithms {
      /// <summary>SHA-1</summary>
      haSHA1,
      /// <summary>SHA-224</summary>
      haSHA224,
      /// <summary>SHA-256</summary>
      haSHA256,
      /// <summary>SHA-384</summary>
      haSHA384,
      /// <summary>SHA-512</summary>
      haSHA512,
      /// <summary>MD-2</summary>
      haMD2,
      /// <summary>MD-4</summary>
      haMD4,
      /// <summary>MD-5</summary>
      haMD5,
      /// <summary>RIPEMD-160</summary>
      haRIPEMD160,
      /// <summary>MD-5/SHA-1</summary>
      haMD5SHA1,
      /// <summary>HMAC/MD-5</summary>
      haHMACMD5,
      /// <summary>HMAC/SHA-1</summary>
      haHMACSHA1,
      /// <summary>HMAC/SHA-224</summary>
      haHMACSHA224,
      /// <summary>HMAC/SHA-256</summary>
      haHMACSHA256,
      /// <summary>HMAC/SHA-384</summary>
      haHMACSHA384,
      /// <summary>HMAC/SHA-512</summary>
      haHMACSHA512,
      /// <summary>HMAC/RIPEMD-160</summary>
      haHMACRIPEMD160,
      /// <summary>SHA3-224</summary>
      haSHA3_224,
      /// <summary>SHA3-256</summary>
      haSHA3_256,
      /// <summary>SHA3-384</summary>
      haSHA3_384,
      /// <summary>SHA3-512</summary>
      haSHA3_512,
      /// <summary>SHA-512/224</summary>
      haSHA512_224,
      /// <summary>SHA-512/256</summary>
      haSHA512_256
   }
}
