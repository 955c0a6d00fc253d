namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>Specifies which hash algorithm should be used when signing with ECC.</summary>
   public enum ECCHashAlgorithms {
      /// <summary>SHA-1</summary>
      ehaSHA1,
      /// <summary>SHA-224</summary>
      ehaSHA224,
      /// <summary>SHA-256</summary>
      ehaSHA256,
      /// <summary>SHA-384</summary>
      ehaSHA384,
      /// <summary>SHA-512</summary>
      ehaSHA512,
      /// <summary>MD-2</summary>
      ehaMD2,
      /// <summary>MD-4</summary>
      ehaMD4,
      /// <summary>MD-5</summary>
      ehaMD5,
      /// <summary>MD-5/SHA-1</summary>
      ehaMD5SHA1,
      /// <summary>RIPEMD160</summary>
      ehaRIPEMD160
   }
}
