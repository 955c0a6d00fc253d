namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>The signature scope.</summary>
   public enum Scopes {
      /// <summary>The signature scope is the whole element.</summary>
      sElement,
      /// <summary>The signature scope is the element content.</summary>
      sContent
   }
}
