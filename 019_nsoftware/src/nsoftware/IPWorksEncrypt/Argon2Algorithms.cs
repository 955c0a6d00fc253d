namespace nsoftware.IPWorksEncrypt {
   /// <summary>Algorithm used to generate the key.</summary>
   public enum Argon2Algorithms {
      /// <summary>Suitable for applications with no threats from side-channel timing attacks.</summary>
      aArgon2d,
      /// <summary>Suitable for password hashing and password-based key derivation.<para>This algorithm is slower than Argon2d for the same memory cost as it uses three passes over the memory to defend against tradeoff attacks.</para></summary>
      aArgon2i,
      /// <summary>Recommended for password hashing, key derivation and most other uses.</summary>
      aArgon2id
   }
}
