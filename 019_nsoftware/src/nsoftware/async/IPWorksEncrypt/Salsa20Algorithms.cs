namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>The EzCrypt Salsa20 encryption algorithm to be used.</summary>
   public enum Salsa20Algorithms {
      /// <summary>SALSA20</summary>
      saSALSA20,
      /// <summary>XSALSA20</summary>
      saXSALSA20
   }
}
