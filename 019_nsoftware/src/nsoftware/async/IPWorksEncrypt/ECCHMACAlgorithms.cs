namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>The HMAC digest algorithm.</summary>
   public enum ECCHMACAlgorithms {
      /// <summary>SHA-1</summary>
      iesHMACSHA1,
      /// <summary>SHA-224</summary>
      iesHMACSHA224,
      /// <summary>SHA-256</summary>
      iesHMACSHA256,
      /// <summary>SHA-384</summary>
      iesHMACSHA384,
      /// <summary>SHA-512</summary>
      iesHMACSHA512,
      /// <summary>RIPEMD160</summary>
      iesHMACRIPEMD160
   }
}
