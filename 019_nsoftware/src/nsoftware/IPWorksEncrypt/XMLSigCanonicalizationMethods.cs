namespace nsoftware.IPWorksEncrypt {
   /// <summary>The XML signature canonicalization method to be used.</summary>
   public enum XMLSigCanonicalizationMethods {
      /// <summary>Canonical XML version 1.0 (without comments)</summary>
      cmC14N,
      /// <summary>Canonical XML version 1.0 (with comments)</summary>
      cmC14NComments,
      /// <summary>Canonical XML version 1.1 (without comments)</summary>
      cmC14N11,
      /// <summary>Canonical XML version 1.1 (with comments)</summary>
      cmC14N11Comments,
      /// <summary>Exclusive XML canonicalization (without comments)</summary>
      cmExcC14N,
      /// <summary>Exclusive XML canonicalization (with comments)</summary>
      cmExcC14NComments
   }
}
