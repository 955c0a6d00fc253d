namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>Specifies the algorithm to use when Encrypting with JWE.</summary>
   public enum JWEContentEncryptionAlgorithms {
      /// <summary>A128CBC-HS256</summary>
      ceaA128CBC_HS256,
      /// <summary>A192CBC-HS384</summary>
      ceaA192CBC_HS384,
      /// <summary>A256CBC-HS512</summary>
      ceaA256CBC_HS512,
      /// <summary>A128GCM</summary>
      ceaA128GCM,
      /// <summary>A192GCM</summary>
      ceaA192GCM,
      /// <summary>A256GCM</summary>
      ceaA256GCM
   }
}
