namespace nsoftware.IPWorksEncrypt {
   /// <summary>Specifies which cipher mode should be used.</summary>
   public enum AESCipherModes {
      /// <summary>Encrypts data in fixed blocksizes in a chain (default).</summary>
      acmCBC,
      /// <summary>Encrypts data in fixed blocksizes individually.</summary>
      acmECB,
      /// <summary>Best suited for encrypting small units of data.  Uses simpler, faster computations than feedback mode.</summary>
      acmOFB,
      /// <summary>More suited for encrypting small units of data.  Uses simpler, faster computations than CBC.</summary>
      acmCFB,
      /// <summary>This mode (known as CBC with CipherText Stealing) is identical to CBC, if your data is block size in length.<para>If your data is not block sized in length, CTS carries the cipher from the second to last block through the last block.</para></summary>
      acmCTS,
      /// <summary>This mode is the same as OFB except it only supports a feedback size of 8.</summary>
      acm8OFB,
      /// <summary>This mode is known as AEAD GCM which provides both confidentiality and authentication.<para>Note: This mode requires an 'Associated Authenticated Data' (AAD) argument.</para></summary>
      acmGCM,
      /// <summary>This mode is the same as CFB except it only supports a feedback size of 8.</summary>
      acm8CFB,
      /// <summary>This mode is known as CTR (AKA the Segmented Integer Counter, SIC) which is similar to OFB but using a counter mode.</summary>
      acmCTR,
      /// <summary>This mode is known as XTS (a tweakable block cipher mode) and is used for protecting data at rest and is applicable to full disk encryption. Also known as AES XTS.</summary>
      acmXTS
   }
}
