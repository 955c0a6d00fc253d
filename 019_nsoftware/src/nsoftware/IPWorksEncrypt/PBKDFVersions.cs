namespace nsoftware.IPWorksEncrypt {
   /// <summary> The algorithm used to to derive the key.</summary>
   public enum PBKDFVersions {
      /// <summary>PBKDF1 is limited but supports MD2, MD5, and SHA1 only</summary>
      vPBKDF1,
      /// <summary>PBKDF2 is recommended and supported</summary>
      vPBKDF2
   }
}
