namespace nsoftware.IPWorksEncrypt {
   /// <summary>Describes how the selected signature scope, which is always an element.</summary>
   public enum Scopes {
      /// <summary>The signature scope is the whole element.</summary>
      sElement,
      /// <summary>The signature scope is the element content.</summary>
      sContent
   }
}
