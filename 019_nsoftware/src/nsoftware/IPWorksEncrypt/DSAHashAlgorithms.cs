namespace nsoftware.IPWorksEncrypt {
   /// <summary>Specifies the algorithm used to generate a hash for a DSA Signing operation.</summary>
   public enum DSAHashAlgorithms {
      /// <summary>SHA1</summary>
      dhaSHA1,
      /// <summary>SHA224</summary>
      dhaSHA224,
      /// <summary>SHA256</summary>
      dhaSHA256,
      /// <summary>SHA384</summary>
      dhaSHA384,
      /// <summary>SHA512</summary>
      dhaSHA512,
      /// <summary>RIPEMD160</summary>
      dhaRIPEMD160
   }
}
