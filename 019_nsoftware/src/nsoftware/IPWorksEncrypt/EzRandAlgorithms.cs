namespace nsoftware.IPWorksEncrypt {
   /// <summary>The algorithm used for random number generation.</summary>
   public enum EzRandAlgorithms {
      /// <summary>ISAAC.<para>ISAAC CSRNG is supported on all platforms.</para></summary>
      raISAAC,
      /// <summary>MSCryptoAPI. <para>MSCryptoAPI is supported on Windows platforms only.</para></summary>
      raMSCryptoAPI,
      /// <summary>Platform (RNGCryptoServiceProvider).<para>The platform's default RNG.</para></summary>
      raPlatform,
      /// <summary>Secure Platform.<para>The platform's secure RNG.</para></summary>
      raSecurePlatform,
      /// <summary>RC4Random.<para>RC4Random should only be used to preserve backward compatibility (ie. it should be considered deprecated).</para></summary>
      raRC4Random
   }
}
