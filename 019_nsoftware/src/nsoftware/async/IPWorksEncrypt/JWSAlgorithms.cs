namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>The algorithm to be used during the signing process.</summary>
   public enum JWSAlgorithms {
      /// <summary>HS256</summary>
      jwsHS256,
      /// <summary>HS384</summary>
      jwsHS384,
      /// <summary>HS512</summary>
      jwsHS512,
      /// <summary>RS256</summary>
      jwsRS256,
      /// <summary>RS384</summary>
      jwsRS384,
      /// <summary>RS512</summary>
      jwsRS512,
      /// <summary>ES256</summary>
      jwsES256,
      /// <summary>ES384</summary>
      jwsES384,
      /// <summary>ES512</summary>
      jwsES512,
      /// <summary>PS256</summary>
      jwsPS256,
      /// <summary>PS384</summary>
      jwsPS384,
      /// <summary>PS512</summary>
      jwsPS512,
      /// <summary>ES256K</summary>
      jwsES256K,
      /// <summary>NONE</summary>
      jwsNone = 99
   }
}
