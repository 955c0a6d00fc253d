namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>The algorithm used to derive the key.</summary>
   public enum PBKDFVersions {
      /// <summary>PBKDF1</summary>
      vPBKDF1,
      /// <summary>PBKDF2</summary>
      vPBKDF2
   }
}
