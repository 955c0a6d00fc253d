namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>Specifies the algorithm to use when encrypting the CEK used in JWE Encryption.</summary>
   public enum JWEEncryptionAlgorithms {
      /// <summary>RSA1_5</summary>
      eaRSA1_5,
      /// <summary>RSA_OAEP</summary>
      eaRSA_OAEP,
      /// <summary>RSA_OAEP_256</summary>
      eaRSA_OAEP_256,
      /// <summary>A128KW</summary>
      eaA128KW,
      /// <summary>A192KW</summary>
      eaA192KW,
      /// <summary>A256KW</summary>
      eaA256KW,
      /// <summary>Dir</summary>
      eaDir,
      /// <summary>ECDH_ES</summary>
      eaECDH_ES,
      /// <summary>ECDH+A128KW</summary>
      eaECDH_ES_A128KW,
      /// <summary>ECDH+A192KW</summary>
      eaECDH_ES_A192KW,
      /// <summary>ECDH+A256KW</summary>
      eaECDH_ES_A256KW,
      /// <summary>A128GCMKW</summary>
      eaA128GCMKW,
      /// <summary>A192GCMKW</summary>
      eaA192GCMKW,
      /// <summary>A256GCMKW</summary>
      eaA256GCMKW,
      /// <summary>PBES2_HS256_A128KW</summary>
      eaPBES2_HS256_A128KW,
      /// <summary>PBES2_HS384_A192KW</summary>
      eaPBES2_HS384_A192KW,
      /// <summary>PBES2_HS512_A256KW</summary>
      eaPBES2_HS512_A256KW
   }
}
