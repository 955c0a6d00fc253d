namespace nsoftware.async.IPWorksEncrypt {
   /// <summary>Specifies which cipher mode should be used.</summary>
   public enum AESCipherModes {
      /// <summary>Encrypts data in fixed blocksizes in a chain (default).</summary>
      acmCBC,
      /// <summary>Encrypts data in fixed blocksizes individually.</summary>
      acmECB,
      /// <summary>Output feedback mode.</summary>
      acmOFB,
      /// <summary>Cipher feedback mode.</summary>
      acmCFB,
      /// <summary>CBC with CipherText Stealing.</summary>
      acmCTS,
      /// <summary>OFB with a feedback size of 8.</summary>
      acm8OFB,
      /// <summary>AEAD GCM, which provides both confidentiality and authentication.</summary>
      acmGCM,
      /// <summary>CFB with a feedback size of 8.</summary>
      acm8CFB,
      /// <summary>Counter mode.</summary>
      acmCTR,
      /// <summary>XTS tweakable mode for data at rest.</summary>
      acmXTS
   }
}
