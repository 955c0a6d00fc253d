namespace nsoftware.IPWorksEncrypt {
   /// <summary>The data type of a value.</summary>
   public enum TDataTypes {
      /// <summary>Object</summary>
      dtObject,
      /// <summary>Array</summary>
      dtArray,
      /// <summary>String</summary>
      dtString,
      /// <summary>Number</summary>
      dtNumber,
      /// <summary>Boolean</summary>
      dtBool,
      /// <summary>Null</summary>
      dtNull
   }
}
