namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>Algorithm used to generate the key.</summary>
   public enum Argon2Algorithms {
      /// <summary>Argon2d</summary>
      aArgon2d,
      /// <summary>Argon2i</summary>
      aArgon2i,
      /// <summary>Argon2id</summary>
      aArgon2id
   }
}
