namespace nsoftware.IPWorksEncrypt {
   /// <summary>Specifies which hash algorithm should be used when signing with ECC.</summary>
   public enum ECCHashAlgorithms {
      /// <summary>SHA-1 [ehaSHA1]</summary>
      ehaSHA1,
      /// <summary>SHA-224 [ehaSHA224] </summary>
      ehaSHA224,
      /// <summary>SHA-256 (common on post 2010 legacy production systems) [ehaSHA256]</summary>
      ehaSHA256,
      /// <summary>SHA-384 [ehaSHA384]</summary>
      ehaSHA384,
      /// <summary>SHA-512 [ehaSHA512]</summary>
      ehaSHA512,
      /// <summary>MD-2 [ehaMD2]</summary>
      ehaMD2,
      /// <summary>MD-4 [ehaMD4]</summary>
      ehaMD4,
      /// <summary>MD-5 [ehaMD5]</summary>
      ehaMD5,
      /// <summary>MD-5/SHA-1 [ehaMD5SHA1]</summary>
      ehaMD5SHA1,
      /// <summary>RIPEMD160 (common on pre 2010 legacy production systems) [ehaRIPEMD160] </summary>
      ehaRIPEMD160
   }
}
