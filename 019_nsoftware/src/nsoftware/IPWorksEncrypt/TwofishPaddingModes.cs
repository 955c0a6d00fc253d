namespace nsoftware.IPWorksEncrypt {
   /// <summary>Specifies how padding is appended to an encrypted message.</summary>
   public enum TwofishPaddingModes {
      /// <summary>The message will be padded with the minimum number of bytes needed to complete the block.
      /// <para>Padding values are equal to the length of the pad; e.g: 07 07 07 07 07 07 07 (default).</para>
      /// <para>These values are fully reversable after decryption.</para></summary>
      pmPKCS7,
      /// <summary>Pads extra zeros at the end of the message.</summary>
      pmZeros,
      /// <summary>Does not add any padding to the message.<para>The developer should ensure that their data is a multiple of the block size.</para></summary>
      pmNone,
      /// <summary>The message will be padded with the minimum number of bytes needed to complete the block.
      /// <para>Padding values must end in a byte with a value that equals the length of the pad, and all other pad bytes should be 0 (E.g; 05 00 00 00 00 00 00 00). These values are fully reversable after decryption.</para></summary>
      pmANSIX923,
      /// <summary>The message will be padded with the minimum number of bytes needed to complete the block.
      /// <para>Padding values must end in a byte with a value that equals the length of the pad and all other pad bytes should be random generated values (E.g; 58 f2 a7 ac e4 1b 20 03).</para>
      /// <para>These values are fully reversable after decryption.</para></summary>
      pmISO10126
   }
}
