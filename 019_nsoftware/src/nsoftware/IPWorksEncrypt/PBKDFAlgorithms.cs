namespace nsoftware.IPWorksEncrypt {
   /// <summary>Algorithm used to generate the key.</summary>
   public enum PBKDFAlgorithms {
      /// <summary>HMAC/SHA-1</summary>
      pbHMACSHA1,
      /// <summary>HMAC/SHA-224</summary>
      pbHMACSHA224,
      /// <summary>HMAC/SHA-256</summary>
      pbHMACSHA256,
      /// <summary>HMAC/SHA-384</summary>
      pbHMACSHA384,
      /// <summary>HMAC/SHA-512</summary>
      pbHMACSHA512,
      /// <summary>HMAC/MD-5</summary>
      pbHMACMD5,
      /// <summary>HMAC/RIPEMD-160</summary>
      pbHMACRIPEMD160,
      /// <summary>SHA-1</summary>
      pbSHA1,
      /// <summary>MD-5 (a.k.a BSAFE, MD5)</summary>
      pbMD5,
      /// <summary>MD-2</summary>
      pbMD2
   }
}
