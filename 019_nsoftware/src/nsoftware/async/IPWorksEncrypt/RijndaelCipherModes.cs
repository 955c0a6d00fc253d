namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>Specifies which cipher mode should be used.</summary>
   public enum RijndaelCipherModes {
      /// <summary>Encrypts data in fixed blocksizes in a chain (default).</summary>
      cmCBC,
      /// <summary>Encrypts data in fixed blocksizes individually.</summary>
      cmECB,
      /// <summary>Output feedback mode.</summary>
      cmOFB,
      /// <summary>Cipher feedback mode.</summary>
      cmCFB,
      /// <summary>CBC with CipherText Stealing.</summary>
      cmCTS,
      /// <summary>OFB with a feedback size of 8.</summary>
      cm8OFB,
      /// <summary>CFB with a feedback size of 8.</summary>
      cm8CFB = 7
   }
}
