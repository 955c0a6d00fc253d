namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>Specifies how padding is appended to an encrypted message.</summary>
   public enum BlowfishPaddingModes {
      /// <summary>PKCS#7 padding (default).</summary>
      pmPKCS7,
      /// <summary>Pads extra zeros at the end of the message.</summary>
      pmZeros,
      /// <summary>Does not add any padding to the message.</summary>
      pmNone,
      /// <summary>ANSI X9.23 padding.</summary>
      pmANSIX923,
      /// <summary>ISO 10126 padding.</summary>
      pmISO10126
   }
}
