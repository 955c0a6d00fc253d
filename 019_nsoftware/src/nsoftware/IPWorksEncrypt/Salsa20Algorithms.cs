namespace nsoftware.IPWorksEncrypt {
   /// <summary>The EzCrypt Salsa20 encryption algorithm to be used.</summary>
   public enum Salsa20Algorithms {
      /// <summary>SALSA20 (use SALSA20_POLY1305 mode).</summary>
      saSALSA20,
      /// <summary>XSALSA20 (use XSALSA20_POLY1305 mode).</summary>
      saXSALSA20
   }
}
