namespace nsoftware.IPWorksEncrypt {
   /// <summary>Specifies which certificates are included in a signed message.</summary>
   public enum CMSIncludeCertificates {
      /// <summary>No certificates are included.</summary>
      icsNone,
      /// <summary>The signer certificates are included.</summary>
      icsSignerCerts,
      /// <summary>The signer certificates and their chains are included.</summary>
      icsSignerCertsAndChain
   }
}
