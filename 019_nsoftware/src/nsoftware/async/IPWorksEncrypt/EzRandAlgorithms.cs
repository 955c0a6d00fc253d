namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>The algorithm used for random number generation.</summary>
   public enum EzRandAlgorithms {
      /// <summary>ISAAC</summary>
      raISAAC,
      /// <summary>MSCryptoAPI (Windows only)</summary>
      raMSCryptoAPI,
      /// <summary>The platform's default RNG.</summary>
      raPlatform,
      /// <summary>The platform's secure RNG.</summary>
      raSecurePlatform,
      /// <summary>RC4Random (deprecated).</summary>
      raRC4Random
   }
}
