namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>The hash algorithm to be used when signing.</summary>
   public enum RSAHashAlgorithms {
      /// <summary>SHA-1</summary>
      rhaSHA1,
      /// <summary>SHA-224</summary>
      rhaSHA224,
      /// <summary>SHA-256</summary>
      rhaSHA256,
      /// <summary>SHA-384</summary>
      rhaSHA384,
      /// <summary>SHA-512</summary>
      rhaSHA512,
      /// <summary>RIPEMD160</summary>
      rhaRIPEMD160,
      /// <summary>MD2</summary>
      rhaMD2,
      /// <summary>MD5</summary>
      rhaMD5,
      /// <summary>MD5 SHA1</summary>
      rhaMD5SHA1
   }
}
